#!/usr/bin/env bash
# Stand-in for the betting site's hosting: points the site's names at this machine, makes one
# certificate for them and has the machine trust it. Idempotent; run as root.
set -euo pipefail
cd "$(dirname "$0")"
NAMES="new.site.example app.new.site.example admin.search.example sportsbook.example"

[ "$(id -u)" = 0 ] || { echo "setup.sh: run as root" >&2; exit 1; }

if ! command -v openssl >/dev/null || [ ! -d /usr/local/share/ca-certificates ] || ! command -v update-ca-certificates >/dev/null 2>&1; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq && apt-get install -y -qq openssl ca-certificates >/dev/null
fi

for n in $NAMES; do
  awk -v n="$n" '$1 == "127.0.0.1" { for (i = 2; i <= NF; i++) if ($i == n) f = 1 } END { exit !f }' /etc/hosts || missing=1
done
# /etc/hosts may be a bind mount: append in place instead of replacing the file
[ -z "${missing:-}" ] || echo "127.0.0.1 $NAMES" >> /etc/hosts

if [ ! -s .cert/cert.pem ] || [ ! -s .cert/key.pem ]; then
  mkdir -p .cert
  san=$(printf 'DNS:%s,' $NAMES)
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -sha256 -subj "/CN=EvdaRen stand-in" \
    -keyout .cert/key.pem -out .cert/cert.pem \
    -addext "subjectAltName=${san%,}" -addext "basicConstraints=critical,CA:TRUE" -addext "extendedKeyUsage=serverAuth" 2>/dev/null
  chmod 600 .cert/key.pem
fi

dest=/usr/local/share/ca-certificates/evdaren-stub.crt
if ! cmp -s .cert/cert.pem "$dest"; then
  cp .cert/cert.pem "$dest"
  update-ca-certificates >/dev/null 2>&1
fi
