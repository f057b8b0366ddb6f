#!/usr/bin/env bash
# Builds every part and runs all tests under Mono:  bash test.sh
# Needs the setup (bash setup.sh) once: Mono, MariaDB and the home folder.
set -e -o pipefail
cd "$(dirname "$0")"
dotnet build BackEnd.sln -nologo -v q
export MONO_IOMAP=all LANG=C.UTF-8
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
mono "$runner" tests/bin/BackEnd.Tests.dll -noshadow -parallel none "$@" | tee /tmp/backend-tests.log
rc=${PIPESTATUS[0]}
set -e
summary=$(grep -aE 'Total: [0-9]+' /tmp/backend-tests.log | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(( $(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/') + errors ))
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "Tests: $((total - failed + errors - skipped)) passed, $failed failed"
exit $rc
