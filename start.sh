#!/usr/bin/env bash
# Starts the server stand-in on 127.0.0.1 and the app on the Android stand-in (the launcher), with
# SETTINGS_HOST_URL pointing at the server. Ctrl+C stops both. PORT picks the server's port (5080).
set -euo pipefail
cd "$(dirname "$0")"

port="${PORT:-5080}"
dotnet build stubs/Server/Server.csproj -nologo -v q
dotnet build stubs/Launcher/Launcher.csproj -nologo -v q

dotnet run --no-build --project stubs/Server -- --urls "http://127.0.0.1:$port" &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
until (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
    kill -0 $server
    sleep 0.2
done

SETTINGS_HOST_URL="http://127.0.0.1:$port" dotnet run --no-build --project stubs/Launcher
