#!/usr/bin/env bash
# Starts or stops the stand-in of stubs/<name> (a net10.0 program, <name>.csproj), for the start.sh and
# stop.sh of its folder; pid in .run/<name>.pid, output in .run/<name>.log:
#   stubs/dotnet-standin.sh start <name> <port> [arguments]   builds it and starts it on 127.0.0.1:<port>
#                                                            (--port <port> [arguments]) unless it already runs
#   stubs/dotnet-standin.sh stop <name>                      stops it by process id
set -euo pipefail
ACTION=$1 NAME=$2
HERE=$(cd "$(dirname "$0")" && pwd)
RUN=$(cd "$HERE/.." && pwd)/.run
PID=$RUN/$NAME.pid

if [ "$ACTION" = stop ]; then
  if [ -f "$PID" ]; then
    pid=$(cat "$PID")
    kill "$pid" 2>/dev/null || true
    for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    kill -KILL "$pid" 2>/dev/null || true
    rm -f "$PID"
  fi
  exit 0
fi

PORT=$3
shift 3
OUT=$RUN/$NAME
mkdir -p "$RUN"
if [ -f "$PID" ] && kill -0 "$(cat "$PID")" 2>/dev/null; then
  exit 0
fi
if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
  exit 0   # a stand-in started otherwise already answers
fi
dotnet build "$HERE/$NAME/$NAME.csproj" -nologo -v q -clp:ErrorsOnly -c Release -o "$OUT" >"$RUN/$NAME-build.log" 2>&1 \
  || { cat "$RUN/$NAME-build.log" >&2; exit 1; }
nohup dotnet "$OUT/$NAME.dll" --port "$PORT" "$@" </dev/null >"$RUN/$NAME.log" 2>&1 &
echo $! >"$PID"
for _ in $(seq 1 60); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then exit 0; fi
  kill -0 "$(cat "$PID")" 2>/dev/null || { cat "$RUN/$NAME.log" >&2; exit 1; }
  sleep 0.5
done
echo "$NAME stand-in did not start" >&2
exit 1
