#!/usr/bin/env bash
# Builds everything and runs all tests, with the replacement server (stubs/Server) running.
set -euo pipefail
cd "$(dirname "$0")"
bash stubs/Server/start.sh
trap 'bash stubs/Server/stop.sh' EXIT
dotnet test tests/EvdaRen.Tests.csproj "$@"
