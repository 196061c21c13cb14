#!/usr/bin/env bash
# Builds and runs the tests against a throwaway PostgreSQL on 127.0.0.1 (port $PGPORT, default
# 54329), made with initdb in a temp folder and removed at the end. Installs PostgreSQL where
# pg_ctl is missing.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v pg_ctl >/dev/null; then
  if ! ls /usr/lib/postgresql/*/bin/pg_ctl >/dev/null 2>&1; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql
  fi
  PATH="$(dirname "$(ls /usr/lib/postgresql/*/bin/pg_ctl | tail -n 1)"):$PATH"
fi

as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

port=${PGPORT:-54329}
tmp=$(mktemp -d)
[ "$(id -u)" = 0 ] && chown postgres "$tmp"
as_postgres initdb -D "$tmp/data" -A trust -U postgres >/dev/null
as_postgres pg_ctl -D "$tmp/data" -o "-h 127.0.0.1 -p $port -k $tmp" -l "$tmp/log" -w start >/dev/null
trap 'as_postgres pg_ctl -D "$tmp/data" -m fast stop >/dev/null; rm -rf "$tmp"' EXIT

export ConnectionStrings__DefaultConnection="Host=127.0.0.1;Port=$port;Database=local_api;Username=postgres"
export ConnectionStrings__AuthConnection="Host=127.0.0.1;Port=$port;Database=local_api_auth;Username=postgres"
# The checkpoint's clock is not UTC: the tests run at UTC+3, so that the reports' local dates and
# times differ from the stored UTC ones.
TZ=Europe/Moscow dotnet test tests/local_api.Tests "$@"
