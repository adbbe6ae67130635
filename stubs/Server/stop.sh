#!/usr/bin/env bash
# Stops the stand-in for the betting site started by start.sh. Safe to call when it is not running.
set -uo pipefail
cd "$(dirname "$0")"
pidfile=.run/server.pid
[ -s "$pidfile" ] || { echo "stand-in site not running"; exit 0; }
pid=$(cat "$pidfile")
if kill -0 "$pid" 2>/dev/null; then
  kill "$pid"
  for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
  kill -0 "$pid" 2>/dev/null && kill -9 "$pid"
  echo "stand-in site stopped (pid $pid)"
fi
rm -f "$pidfile"
