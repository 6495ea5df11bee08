#!/usr/bin/env bash
# ralmelio: install what is missing, build, test and start the parts.
#   ./run.sh test    installs the toolchain, builds the solution and runs the tests under Mono
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD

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
  mono "$runner" tests/bin/Debug/net48/ralmelio.tests.dll -noshadow -xml "$results"
  local rc=$?
  set -e
  local total failed
  total=$(grep -o 'total="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
  failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
  echo "$((total - failed)) passed, $failed failed"
  return $rc
}

case "${1:-}" in
  test) install_missing; build; run_tests ;;
  *) echo "usage: $0 test"; exit 2 ;;
esac
