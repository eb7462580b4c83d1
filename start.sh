#!/usr/bin/env bash
# Starts the calendar server stand-in in the background on port ${PORT:-8765} with its sample data
# (copied once to ~/.local/share/gmobilesync-server.xml, where its changes are kept), then
# GMobileSync, on the user's display or, when there is none, on a virtual one.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/GMobileSync.csproj -nologo -v q
dotnet build stubs/GoogleCalendarServer/GoogleCalendarServer.csproj -nologo -v q

data=$HOME/.local/share/gmobilesync-server.xml
mkdir -p "$(dirname "$data")"
[ -e "$data" ] || cp stubs/GoogleCalendarServer/sample.xml "$data"
mono stubs/GoogleCalendarServer/bin/Debug/net48/GoogleCalendarServer.exe "${PORT:-8765}" "$data" &
pids=$!
trap 'kill $pids' EXIT
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :42 -nolisten tcp >/dev/null 2>&1 &
    pids="$pids $!"
    export DISPLAY=:42
    sleep 1
fi
MONO_IOMAP=all mono src/bin/Debug/net48/GMobileSync.exe
