#!/usr/bin/env bash
# Starts the game-server stand-in in the background, then the player; extra arguments go to the
# server stand-in (e.g. --update-type 1 --picture 1).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.slnx > /dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$@" > "${TMPDIR:-/tmp}/game-server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 1
http_proxy=http://127.0.0.1:2333 dotnet player/bin/Debug/net10.0/Player.dll
