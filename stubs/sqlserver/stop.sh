#!/usr/bin/env bash
# Stops what stubs/sqlserver/start.sh started, by process id: the TDS stand-in, then PostgreSQL.
set -uo pipefail
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
RUN=$ROOT/.run

stop_pid() {
  local pid=$1
  kill -"$2" "$pid" 2>/dev/null || return 0
  for _ in $(seq 1 60); do kill -0 "$pid" 2>/dev/null || return 0; sleep 0.5; done
  kill -KILL "$pid" 2>/dev/null
}

if [ -f "$RUN/sqlserver.pid" ]; then
  stop_pid "$(cat "$RUN/sqlserver.pid")" TERM
  rm -f "$RUN/sqlserver.pid"
fi
if [ -f "$RUN/pg/postmaster.pid" ]; then
  stop_pid "$(head -1 "$RUN/pg/postmaster.pid")" INT
fi
