#!/usr/bin/env bash
# ralmelio: install what is missing, build, test and start the parts.
#   ./run.sh test    installs the toolchain, builds the solution, starts the SQL Server stand-in
#                    (stubs/sqlserver/start.sh), s3rver, the InvoiCy stand-in (stubs/invoicy/start.sh) and
#                    the postal-code stand-in (stubs/cep/start.sh), and runs the tests under Mono
#   ./run.sh app     builds the back office (005), starts the SQL Server stand-in with the core
#                    database, s3rver on 127.0.0.1:4569 and the site on http://127.0.0.1:8080/
#   ./run.sh api     builds the core API (003), starts the stand-in with the core database, s3rver
#                    and the site on https://127.0.0.1:8443/ (token at /token, help at /Help)
#   ./run.sh sync    starts both APIs, the SMTP sink (maildev on 127.0.0.1:2525, .run/maildev.log) and the monitor
#                    stand-in (127.0.0.1:8092, .run/monitor.log), then runs the sync runner (007) in the foreground
#                    with its batch of the core's seed
#   ./run.sh service starts both APIs, the SMTP sink and the monitor, then the service (011) under mono-service,
#                    which starts and watches the runner
#   ./run.sh pos     builds the store/POS API (004), starts the stand-in with the store database
#                    (ralmeliopos), s3rver and the site on https://127.0.0.1:8444/
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
# SQL Server Agent's job on the core database: the SQL Server stand-in runs dbo.GenerateLogs there every
# 10 seconds, handing the changes logged in [CoreSync] to the stores (stubs/sqlserver/start.sh).
export SQLSERVER_JOBS=${SQLSERVER_JOBS-ralmelio:dbo.GenerateLogs:10}

install_missing() {
  local need=()
  command -v mono >/dev/null 2>&1 || need+=(mono-complete)
  if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
  fi
}

build() {
  dotnet build ralmelio.slnx -nologo -v q -clp:ErrorsOnly
}

run_tests() {
  local runner results
  runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
  results=$ROOT/tests/bin/results.xml
  set +e
  mono "$runner" tests/bin/Debug/net48/ralmelio.tests.dll -noshadow -parallel none -xml "$results"
  local rc=$?
  set -e
  local total failed
  total=$(grep -o 'total="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
  failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
  echo "$((total - failed)) passed, $failed failed"
  return $rc
}

# s3rver (npm) for S3 on 127.0.0.1:4569, data in .run/s3rver, bucket of biz.infra.AmazonS3.
start_s3rver() {
  local dir=$ROOT/.run/s3rver
  if [ -f "$dir.pid" ] && kill -0 "$(cat "$dir.pid")" 2>/dev/null; then return; fi
  mkdir -p "$dir/data"
  command -v npm >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nodejs npm >/dev/null; }
  [ -f "$dir/node_modules/s3rver/bin/s3rver.js" ] || npm install --silent --no-audit --no-fund --prefix "$dir" s3rver@3.7.1 >/dev/null
  nohup node "$dir/node_modules/s3rver/bin/s3rver.js" -d "$dir/data" -a 127.0.0.1 -p 4569 \
    --configure-bucket calvoza-core >"$dir.log" 2>&1 &
  echo $! >"$dir.pid"
  for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/4569) 2>/dev/null && return; sleep 0.2; done
  cat "$dir.log" >&2; return 1
}

# The back office: site folder .run/app/site (Web.config, Global.asax, Views/, bin/) on port 8080.
start_app() {
  local app=005_ralmelioappControllers site=$ROOT/.run/app/site
  dotnet build $app/ralmelio.app.csproj -nologo -v q -clp:ErrorsOnly
  stubs/sqlserver/start.sh ralmelio
  008_ralmeliodata/Database/apply.sh --if-changed ralmelio
  start_s3rver
  stubs/invoicy/start.sh
  stubs/cep/start.sh
  stubs/owin/host-site.sh stop app
  rm -rf "$site" && mkdir -p "$site/bin"
  cp $app/Web.config $app/Global.asax "$site/" && cp -r $app/Views $app/Scripts "$site/"
  # Rota.Prepare lower-cases a saved UrlTemplate; Windows finds its view whatever the case, Mono
  # needs a lower-case link beside each view folder and view file.
  find "$site/Views" -mindepth 1 \( -type d -o -name '*.cshtml' \) -name '*[A-Z]*' \
    -execdir sh -c 'l=$(echo "$1" | tr A-Z a-z); [ -e "$l" ] || ln -s "${1#./}" "$l"' _ {} \;
  cp $app/bin/Debug/net48/*.dll $app/bin/Debug/net48/*.pdb "$site/bin/"
  # The shell's client libraries (package.json): AngularJS, ui-router, Highcharts, into Scripts/lib.
  npm install --silent --no-audit --no-fund --prefix $app >/dev/null
  mkdir -p "$site/Scripts/lib" && cp $app/node_modules/angular/angular.min.js \
    $app/node_modules/@uirouter/angularjs/release/angular-ui-router.min.js $app/node_modules/highcharts/highcharts.js "$site/Scripts/lib/"
  stubs/owin/host-site.sh start app "$site" 8080 >/dev/null
  echo "back office: http://127.0.0.1:8080/"
}

# A Web API site (003, 004): site folder .run/<name>/site (Web.config, Global.asax, Views/, bin/),
# its own database through the SQL Server stand-in, served over https on 127.0.0.1:<port>.
start_api_site() {
  local dir=$1 project=$2 name=$3 db=$4 port=$5 site=$ROOT/.run/$3/site
  dotnet build $dir/$project -nologo -v q -clp:ErrorsOnly
  stubs/sqlserver/start.sh $db
  008_ralmeliodata/Database/apply.sh --if-changed $db
  start_s3rver
  stubs/owin/host-site.sh stop $name
  rm -rf "$site" && mkdir -p "$site/bin"
  cp $dir/Web.config $dir/Global.asax "$site/"
  for views in Views Areas; do [ -d $dir/$views ] && cp -r $dir/$views "$site/"; done
  cp $dir/bin/Debug/net48/*.dll $dir/bin/Debug/net48/*.pdb "$site/bin/"
  stubs/owin/host-site.sh start $name "$site" $port https >/dev/null
  echo "$name: https://127.0.0.1:$port/"
}

# maildev (npm) as the SMTP sink on 127.0.0.1:2525 (mail readable at http://127.0.0.1:1080/).
start_smtp() {
  local dir=$ROOT/.run/maildev
  if [ -f "$dir.pid" ] && kill -0 "$(cat "$dir.pid")" 2>/dev/null; then return; fi
  mkdir -p "$dir"
  [ -f "$dir/node_modules/maildev/dist/bin/maildev.js" ] || npm install --silent --no-audit --no-fund --prefix "$dir" maildev@3.0.0 >/dev/null
  nohup node "$dir/node_modules/maildev/dist/bin/maildev.js" --ip 127.0.0.1 --web-ip 127.0.0.1 --smtp 2525 --web 1080 >"$dir.log" 2>&1 &
  echo $! >"$dir.pid"
  for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null && return; sleep 0.2; done
  cat "$dir.log" >&2; return 1
}

# The monitor stand-in (stubs/monitor) on 127.0.0.1:8092, where the runner posts its critical errors
# (Monitor.Url); the events it receives are logged in .run/monitor.log.
start_monitor() {
  local dir=$ROOT/.run/monitor
  if [ -f "$dir.pid" ] && kill -0 "$(cat "$dir.pid")" 2>/dev/null; then return; fi
  dotnet build stubs/monitor/ralmelio.monitor.csproj -nologo -v q -clp:ErrorsOnly
  nohup mono stubs/monitor/bin/Debug/net48/ralmelio.monitor.exe http://127.0.0.1:8092/ "$dir.log" >"$dir.out" 2>&1 &
  echo $! >"$dir.pid"
  for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/8092) 2>/dev/null && return; sleep 0.2; done
  cat "$dir.out" >&2; return 1
}

# The sync runner (007) and the service that watches it (011) need both APIs.
start_apis() {
  start_api_site 003_ralmelioapi ralmelio.api.csproj api ralmelio 8443
  start_api_site 004_ralmelioapiposnativoWebApi ralmelio.apiposnativo.csproj pos ralmeliopos 8444
  dotnet build 011_ralmeliowinservice/ralmelio.winservice.csproj -nologo -v q -clp:ErrorsOnly
  start_smtp
  start_monitor
}

case "${1:-}" in
  test) install_missing; build; stubs/sqlserver/start.sh ralmelio; start_s3rver; stubs/invoicy/start.sh; stubs/cep/start.sh; run_tests ;;
  app) install_missing; start_app ;;
  api) install_missing; start_api_site 003_ralmelioapi ralmelio.api.csproj api ralmelio 8443 ;;
  pos) install_missing; start_api_site 004_ralmelioapiposnativoWebApi ralmelio.apiposnativo.csproj pos ralmeliopos 8444 ;;
  sync) install_missing; start_apis
    cd 011_ralmeliowinservice/bin/Debug/net48 && exec mono ralmelio.bsynccore.exe ;;
  service) install_missing; start_apis
    cd 011_ralmeliowinservice/bin/Debug/net48 && mono-service -l:"$ROOT/.run/winservice.lock" ralmelio.winservice.exe
    echo "service: started (stop: kill \$(cat $ROOT/.run/winservice.lock)); mail received is logged in .run/maildev.log, monitor events in .run/monitor.log" ;;
  *) echo "usage: $0 test|app|api|pos|sync|service"; exit 2 ;;
esac
