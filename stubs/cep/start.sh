#!/usr/bin/env bash
# Stand-in for the postal-code (CEP) lookup service: builds stubs/cep (net10.0) and starts it on
# 127.0.0.1:8091 (CEP_PORT), answering GET /ws/<cep>/json/ from the postal codes of stubs/cep/ceps.tsv.
#   stubs/cep/start.sh    starts it unless it already runs (pid in .run/cep.pid)
#   stubs/cep/stop.sh     stops it by process id
set -euo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
RUN=$ROOT/.run
PORT=${CEP_PORT:-8091}
OUT=$RUN/cep

mkdir -p "$RUN"
if [ -f "$RUN/cep.pid" ] && kill -0 "$(cat "$RUN/cep.pid")" 2>/dev/null; then
  exit 0
fi
if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
  exit 0   # a stand-in started otherwise already answers
fi
dotnet build "$HERE/cep.csproj" -nologo -v q -clp:ErrorsOnly -c Release -o "$OUT" >"$RUN/cep-build.log" 2>&1 \
  || { cat "$RUN/cep-build.log" >&2; exit 1; }
nohup dotnet "$OUT/cep.dll" --port "$PORT" --ceps "$HERE/ceps.tsv" </dev/null >"$RUN/cep.log" 2>&1 &
echo $! >"$RUN/cep.pid"
for _ in $(seq 1 60); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then exit 0; fi
  kill -0 "$(cat "$RUN/cep.pid")" 2>/dev/null || { cat "$RUN/cep.log" >&2; exit 1; }
  sleep 0.5
done
echo "cep stand-in did not start" >&2
exit 1
