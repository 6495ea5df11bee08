#!/usr/bin/env bash
# Stops what stubs/cep/start.sh started (the postal-code service's stand-in), by process id.
set -uo pipefail
RUN=$(cd "$(dirname "$0")/../.." && pwd)/.run
if [ -f "$RUN/cep.pid" ]; then
  pid=$(cat "$RUN/cep.pid")
  kill "$pid" 2>/dev/null
  for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  kill -KILL "$pid" 2>/dev/null
  rm -f "$RUN/cep.pid"
fi
exit 0
