#!/bin/bash
# Starts Rennoro on its stand-ins: builds if needed, lays out the device storage, starts the
# graphics stand-in (GuiProc.exe), then runs Rennoro.exe under mono until it is stopped (Ctrl-C).
# Usage: ./start.sh [SONGS_FOLDER] [--usb USB_FOLDER]
set -e
cd "$(dirname "$0")"
root=$PWD
songs=""; usb=""
while [ $# -gt 0 ]; do
	case "$1" in
		--usb) usb=$(realpath "$2"); shift 2 ;;
		*) songs=$(realpath "$1"); shift ;;
	esac
done
[ -f src/bin/Debug/net48/Rennoro.exe ] && [ -f stubs/GuiProc/bin/Debug/net48/GuiProc.exe ] || ./build.sh
run=$root/build/run
app=$run/sdmemory/system/Rennoro
mkdir -p "$app/lang" "$app/uilang" "$run/sdmemory/system/GuiProc" "$run/Temp" "$run/control"
cp src/Rennoro/lang/ENG.dik src/Rennoro/lang/ITA.dik "$app/lang/"
cp src/Rennoro/uilang/UI-ENG.dik src/Rennoro/uilang/UI-ITA.dik "$app/uilang/"
cp stubs/GuiProc/bin/Debug/net48/GuiProc.exe "$run/sdmemory/system/GuiProc/"
[ -f "$app/SongsDb.sdf" ] || sqlite3 "$app/SongsDb.sdf" < src/Rennoro/SongsDb.sql
[ -n "$songs" ] && cp -r "$songs" "$run/sdmemory/"
# The code uses absolute CE paths: the device's storage roots are links into the run folder.
link() { if [ -L "$2" ] || [ ! -e "$2" ]; then ln -sfn "$1" "$2"; fi; }
link "$run/sdmemory" /sdmemory
link "$run/Temp" /Temp
# The touch calibration tool, which the code starts as \windows\Touchc.exe (names as written).
[ -f build/native/Touchc.exe ] || ./build.sh
mkdir -p "$run/windows" && cp build/native/Touchc.exe "$run/windows/"
link "$run/windows" /windows
# The USB stick is one entry, /hard disk: the mapping below finds it as \Hard Disk too.
for u in "/hard disk" "/Hard Disk"; do [ -L "$u" ] && rm "$u"; done
[ -n "$usb" ] && link "$usb" "/hard disk"
export RENNORO_SCREEN=$run/control/screen.txt RENNORO_TOUCH=$run/control/touch.txt RENNORO_PANEL=$run/control/panel.txt RENNORO_LEDS=$run/control/leds.txt
touch "$RENNORO_TOUCH" "$RENNORO_PANEL"
echo "screen: $RENNORO_SCREEN"
echo "touch and PC keys: append lines to $RENNORO_TOUCH"
echo "front panel: append lines to $RENNORO_PANEL"
mono "$run/sdmemory/system/GuiProc/GuiProc.exe" &
gp=$!
trap 'kill $gp 2>/dev/null' EXIT
# As on the device, the program runs from the root and finds names in any case (stubs/cefiles.c).
bin=$root/src/bin/Debug/net48
cd /
MONO_IOMAP=all LD_PRELOAD=$bin/libcefiles.so mono "$bin/Rennoro.exe"
