#!/bin/bash
# Builds the stand-ins, the program and the tests (build.sh), then runs all tests under Mono
# (arguments go to the xunit runner, e.g. -class JobTests).
set -e
cd "$(dirname "$0")"
./build.sh tests/Rennoro.Tests.csproj
set +e
# The program's file calls as on the device (start.sh): from the root, names in any case.
bin=$PWD/tests/bin/Debug/net48
(cd / && MONO_IOMAP=all LD_PRELOAD=$bin/libcefiles.so mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
	"$bin/Rennoro.Tests.dll" -noappdomain -parallel none "$@") | tee build/test.log
rc=${PIPESTATUS[0]}
sum=$(grep -E "Total: [0-9]+" build/test.log | tail -1)
total=$(echo "$sum" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$sum" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$sum" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$sum" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
# The failures again, next to the count, where a short log shows them.
grep -A8 "\[FAIL\]" build/test.log | head -80
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ -n "$sum" ] && [ "$rc" = 0 ] && [ "$((failed + errors))" = 0 ]
