#!/usr/bin/env bash
# Stand-in for the postal-code (CEP) lookup service: builds stubs/cep (net10.0) and starts it on
# 127.0.0.1:8091 (CEP_PORT), answering GET /ws/<cep>/json/ from the postal codes of stubs/cep/ceps.tsv.
#   stubs/cep/start.sh    starts it unless it already runs (pid in .run/cep.pid)
#   stubs/cep/stop.sh     stops it by process id
HERE=$(cd "$(dirname "$0")" && pwd)
exec "$HERE/../dotnet-standin.sh" start cep "${CEP_PORT:-8091}" --ceps "$HERE/ceps.tsv"
