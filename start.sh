#!/usr/bin/env bash
# Starts the replacement server (stubs/Server) and the app on the phone stand-in (stubs/Android).
set -euo pipefail
cd "$(dirname "$0")"
bash stubs/Server/start.sh
trap 'bash stubs/Server/stop.sh' EXIT
dotnet build stubs/Android/Phone/Phone.csproj -v q -nologo
dotnet stubs/Android/Phone/bin/Debug/net10.0/Phone.dll
