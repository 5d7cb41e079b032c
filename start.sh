#!/usr/bin/env bash
# Starts the program under Mono with the stand-in web server (stubs/server) as its http proxy,
# under Xvfb when there is no display. Builds first (quick when nothing changed); the server
# stops when the program exits. The program runs in the caller's working directory, where
# Mono puts the C:\... paths it touches.
set -euo pipefail
repo=$(cd "$(dirname "$0")" && pwd)
dotnet build "$repo/src" -v q -nologo
python3 "$repo/stubs/server/server.py" 8765 &
server=$!
trap 'kill $server' EXIT
sleep 1
run=(mono "$repo/src/bin/Debug/net48/Norreren.exe")
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a "${run[@]}")
http_proxy=http://127.0.0.1:8765 "${run[@]}"
