#!/usr/bin/env bash
# Builds ValteRo, starts the device stand-in with the given options (see stubs/device.py --help)
# and runs the program on it under Mono; the stand-in stops when the program ends.
set -eu
cd "$(dirname "$0")"
dotnet build src/ValteRo.csproj -nologo -v quiet > /dev/null
gcc -shared -fPIC -O2 -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl
exec 3< <(exec python3 stubs/device.py "$@")
device=$!
trap 'kill $device' EXIT
read -r ready <&3 && [ "$ready" = ready ] || exit 1
cat <&3 &
screen=()
[ -n "${DISPLAY:-}" ] || screen=(xvfb-run -a -s "-screen 0 1280x800x24")
MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/ptyioctl.so" "${screen[@]}" mono src/bin/Debug/net48/ValteRo.exe
