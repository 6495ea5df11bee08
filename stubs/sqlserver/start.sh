#!/usr/bin/env bash
# Stand-in for SQL Server: starts PostgreSQL 15 on 127.0.0.1:54329 (data in .run/pg, run as the
# postgres user) and the TDS stand-in (stubs/sqlserver) on 127.0.0.1:14330, and waits for both.
#   stubs/sqlserver/start.sh [database ...]   databases named are created when missing
#   stubs/sqlserver/stop.sh                   stops both by process id
# SQLSERVER_JOBS="database:procedure:seconds ..." in the environment (run.sh sets it): the procedures the
# stand-in runs on a schedule, as SQL Server Agent jobs would; a running stand-in started with other jobs
# is started again with these.
# Logins: sa / ralmelio and ralmelio / ralmelio (Data Source=127.0.0.1,14330;Initial Catalog=<database>).
set -euo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
RUN=$ROOT/.run
PGDATA=$RUN/pg
PGBIN=/usr/lib/postgresql/15/bin
PGPORT=${PGPORT:-54329}
SQLPORT=${SQLSERVER_PORT:-14330}
OUT=$RUN/sqlserver

if [ ! -x "$PGBIN/postgres" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null
fi

as_pg() {
  if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

mkdir -p "$RUN"
chmod 755 "$RUN"
exec 9>"$RUN/sqlserver.lock"
flock 9   # one start at a time
if [ ! -f "$PGDATA/PG_VERSION" ]; then
  mkdir -p "$PGDATA"
  [ "$(id -u)" = 0 ] && chown postgres:postgres "$PGDATA"
  chmod 700 "$PGDATA"
  as_pg "$PGBIN/initdb" -D "$PGDATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >"$RUN/pg-init.log"
fi

if ! { [ -f "$PGDATA/postmaster.pid" ] && kill -0 "$(head -1 "$PGDATA/postmaster.pid")" 2>/dev/null; }; then
  rm -f "$PGDATA/postmaster.pid"
  touch "$RUN/pg.log"
  [ "$(id -u)" = 0 ] && chown postgres:postgres "$RUN/pg.log"
  as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -l "$RUN/pg.log" -w -t 60 \
    -o "-p $PGPORT -c listen_addresses=127.0.0.1 -c unix_socket_directories=''" start >/dev/null 9>&-
fi

for db in "$@"; do
  if ! as_pg "$PGBIN/psql" -h 127.0.0.1 -p "$PGPORT" -U postgres -d postgres -tAc "select 1 from pg_database where datname = lower('$db')" | grep -q 1; then
    as_pg "$PGBIN/createdb" -h 127.0.0.1 -p "$PGPORT" -U postgres "${db,,}"
  fi
done

JOBS=${SQLSERVER_JOBS:-}
if [ -f "$RUN/sqlserver.pid" ] && kill -0 "$(cat "$RUN/sqlserver.pid")" 2>/dev/null; then
  if [ -z "$JOBS" ] || [ "$JOBS" = "$(cat "$RUN/sqlserver.jobs" 2>/dev/null)" ]; then exit 0; fi
  kill "$(cat "$RUN/sqlserver.pid")" 2>/dev/null || true
  for _ in $(seq 1 60); do kill -0 "$(cat "$RUN/sqlserver.pid")" 2>/dev/null || break; sleep 0.5; done
fi
if (exec 3<>"/dev/tcp/127.0.0.1/$SQLPORT") 2>/dev/null; then
  exit 0   # a stand-in started otherwise already answers
fi
dotnet build "$HERE/sqlserver.csproj" -nologo -v q -clp:ErrorsOnly -c Release -o "$OUT" >"$RUN/sqlserver-build.log" 2>&1 9>&- \
  || { cat "$RUN/sqlserver-build.log" >&2; exit 1; }
JOBARGS=()
for job in $JOBS; do JOBARGS+=(--job "$job"); done
nohup dotnet "$OUT/sqlserver.dll" --port "$SQLPORT" --login sa:ralmelio --login ralmelio:ralmelio \
  --postgres "Host=127.0.0.1;Port=$PGPORT;Username=postgres" "${JOBARGS[@]}" </dev/null >"$RUN/sqlserver.log" 2>&1 9>&- &
echo $! >"$RUN/sqlserver.pid"
echo "$JOBS" >"$RUN/sqlserver.jobs"
for _ in $(seq 1 120); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$SQLPORT") 2>/dev/null; then exit 0; fi
  kill -0 "$(cat "$RUN/sqlserver.pid")" 2>/dev/null || { cat "$RUN/sqlserver.log" >&2; exit 1; }
  sleep 0.5
done
echo "sqlserver stand-in did not start" >&2
exit 1
