#!/usr/bin/env bash
# Stand-in for the InvoiCy NF-e gateway: builds stubs/invoicy (net10.0) and starts it on
# 127.0.0.1:8090 (INVOICY_PORT), serving the schema files of stubs/invoicy/xsd under /xsd/.
#   stubs/invoicy/start.sh    starts it unless it already runs (pid in .run/invoicy.pid)
#   stubs/invoicy/stop.sh     stops it by process id
HERE=$(cd "$(dirname "$0")" && pwd)
exec "$HERE/../dotnet-standin.sh" start invoicy "${INVOICY_PORT:-8090}" --xsd "$HERE/xsd"
