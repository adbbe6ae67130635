#!/usr/bin/env bash
# Starts the stand-in for the betting site in the background (setup, build, run, wait until it
# answers). Idempotent: a server that already answers is left running. Log: .run/server.log.
set -euo pipefail
cd "$(dirname "$0")"
./setup.sh
mkdir -p .run
probe() { curl -sf --max-time 3 -o /dev/null https://new.site.example/api/site/settings; }
if [ -s .run/server.pid ] && kill -0 "$(cat .run/server.pid)" 2>/dev/null && probe; then
  echo "stand-in site already running (pid $(cat .run/server.pid))"; exit 0
fi
./stop.sh >/dev/null
dotnet build -c Release -nologo -v q -o .run/bin >.run/build.log 2>&1 || { cat .run/build.log >&2; exit 1; }
nohup dotnet .run/bin/EvdaRen.StubServer.dll >.run/server.log 2>&1 </dev/null &
echo $! >.run/server.pid
for _ in $(seq 1 60); do
  if probe; then echo "stand-in site running (pid $(cat .run/server.pid)), log $(pwd)/.run/server.log"; exit 0; fi
  kill -0 "$(cat .run/server.pid)" 2>/dev/null || break
  sleep 0.5
done
echo "stand-in site did not start; see $(pwd)/.run/server.log" >&2
tail -n 20 .run/server.log >&2
exit 1
