#!/usr/bin/env bash
# Builds ValteRo, its stand-ins and its tests, then runs every test under Mono on a virtual screen.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/ValteRo.Tests.csproj -nologo -v quiet
gcc -shared -fPIC -O2 -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe
log=$(mktemp)
trap 'rm -f "$log"' EXIT
# Mono now and then fails to open the virtual screen at start; such a run is run again, up to three times.
for try in 1 2 3; do
    status=0
    MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/ptyioctl.so" timeout 2400 xvfb-run -a -s "-screen 0 1280x800x24" \
        mono "$runner" tests/bin/Debug/net48/ValteRo.Tests.dll -noappdomain -parallel none "$@" | tee "$log" || status=$?
    if [ "$try" = 3 ] || ! grep -q "Could not open display" "$log"; then
        exit "$status"
    fi
    echo "Mono could not open the virtual screen; running the tests once more."
done
