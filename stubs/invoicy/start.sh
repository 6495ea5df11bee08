#!/usr/bin/env bash
# Stand-in for the InvoiCy NF-e gateway: builds stubs/invoicy (net10.0) and starts it on
# 127.0.0.1:8090 (INVOICY_PORT), serving the schema files of stubs/invoicy/xsd under /xsd/.
#   stubs/invoicy/start.sh    starts it unless it already runs (pid in .run/invoicy.pid)
#   stubs/invoicy/stop.sh     stops it by process id
set -euo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
RUN=$ROOT/.run
PORT=${INVOICY_PORT:-8090}
OUT=$RUN/invoicy

mkdir -p "$RUN"
if [ -f "$RUN/invoicy.pid" ] && kill -0 "$(cat "$RUN/invoicy.pid")" 2>/dev/null; then
  exit 0
fi
if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
  exit 0   # a stand-in started otherwise already answers
fi
dotnet build "$HERE/invoicy.csproj" -nologo -v q -clp:ErrorsOnly -c Release -o "$OUT" >"$RUN/invoicy-build.log" 2>&1 \
  || { cat "$RUN/invoicy-build.log" >&2; exit 1; }
nohup dotnet "$OUT/invoicy.dll" --port "$PORT" --xsd "$HERE/xsd" </dev/null >"$RUN/invoicy.log" 2>&1 &
echo $! >"$RUN/invoicy.pid"
for _ in $(seq 1 60); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then exit 0; fi
  kill -0 "$(cat "$RUN/invoicy.pid")" 2>/dev/null || { cat "$RUN/invoicy.log" >&2; exit 1; }
  sleep 0.5
done
echo "invoicy stand-in did not start" >&2
exit 1
