#!/usr/bin/env bash
# Stops what stubs/invoicy/start.sh started, by process id.
set -uo pipefail
RUN=$(cd "$(dirname "$0")/../.." && pwd)/.run
if [ -f "$RUN/invoicy.pid" ]; then
  pid=$(cat "$RUN/invoicy.pid")
  kill "$pid" 2>/dev/null
  for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  kill -KILL "$pid" 2>/dev/null
  rm -f "$RUN/invoicy.pid"
fi
exit 0
