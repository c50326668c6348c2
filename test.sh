#!/bin/bash
# Builds the stand-ins, the program and the tests, then runs all tests under Mono.
set -e
cd "$(dirname "$0")"
mkdir -p build/native
for c in stubs/*.c; do
	[ -e "$c" ] || continue
	n=$(basename "$c" .c)
	gcc -shared -fPIC -O2 -w -o "build/native/lib$n.so" "$c" -lpthread -lm
done
dotnet build tests/Rennoro.Tests.csproj -nologo -v q
for d in src/bin/Debug/net48 tests/bin/Debug/net48; do cp build/native/*.so "$d/" 2>/dev/null || true; done
set +e
MONO_IOMAP=all mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
	tests/bin/Debug/net48/Rennoro.Tests.dll -noappdomain -parallel none | tee build/test.log
rc=${PIPESTATUS[0]}
sum=$(grep -E "Total: [0-9]+" build/test.log | tail -1)
total=$(echo "$sum" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$sum" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$sum" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$sum" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ -n "$sum" ] && [ "$rc" = 0 ] && [ "$((failed + errors))" = 0 ]
