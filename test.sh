#!/usr/bin/env bash
# Installs what a fresh machine lacks (Mono, its Windows Forms, Xvfb), builds the program, the
# stand-ins and the tests, and runs the tests under Mono on a virtual display. The tests keep their
# settings file and device store in a temporary XDG_CONFIG_HOME. Ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || [ ! -e /usr/lib/mono/4.5/System.Windows.Forms.dll ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-devel libmono-system-windows-forms4.0-cil xvfb
fi

dotnet build tests/GMobileSync.Tests.csproj -nologo -v q

display=90
while [ -e /tmp/.X$display-lock ]; do display=$((display + 1)); done
Xvfb :$display -nolisten tcp >/dev/null 2>&1 &
xvfb=$!
config=$(mktemp -d)
trap 'kill $xvfb; rm -rf "$config"' EXIT
sleep 1

runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472" -name xunit.console.exe)
log=$config/xunit.log
status=0
DISPLAY=:$display XDG_CONFIG_HOME=$config MONO_IOMAP=all \
    mono "$runner" tests/bin/Debug/net48/GMobileSync.Tests.dll -noshadow 2>&1 | tee "$log" || status=$?

totals=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -n 1)
read -r total errors failed skipped <<<"$(echo "$totals" | tr -cs '0-9' ' ')"
echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed"
[ -n "$totals" ] || status=1
exit $status
