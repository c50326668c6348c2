#!/bin/bash
# Builds the native stand-ins (stubs/*.c), the graphics stand-in and the program, with the
# native libraries beside Rennoro.exe and beside the tests.
set -e
cd "$(dirname "$0")"
mkdir -p build/native
for c in stubs/*.c; do
	n=$(basename "$c" .c)
	gcc -shared -fPIC -O2 -w -o "build/native/lib$n.so" "$c" -lpthread -lm -ldl
done
gcc -O2 -w -o build/native/Touchc.exe stubs/Touchc/Touchc.c
dotnet build stubs/GuiProc/GuiProc.csproj -nologo -v q
dotnet build "${1:-src/Rennoro.csproj}" -nologo -v q
for d in src/bin/Debug/net48 tests/bin/Debug/net48; do
	[ -d "$d" ] && cp build/native/*.so "$d/"
done
true
