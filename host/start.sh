#!/usr/bin/env bash
# Builds the site, makes its database from the schema file when it is absent, and serves it on
# http://127.0.0.1:PORT/ (nginx, with fastcgi-mono-server4 behind it) until it is stopped.
# Usage: host/start.sh [site folder, default src] [port, default 8080] [fastcgi port, default 9000]
set -euo pipefail
cd "$(dirname "$0")/.."
site=$(realpath "${1:-src}")
port=${2:-8080}
fastcgi=${3:-9000}
dotnet build src/Security.csproj -o "$site/bin" -nologo -v q
[ -f "$site/App_Data/Security.db" ] || sqlite3 "$site/App_Data/Security.db" < "$site/App_Data/Security.sql"
run=$(mktemp -d)
sed -e "s|@RUN@|$run|g; s|@SITE@|$site|g; s|@PORT@|$port|g; s|@FASTCGI@|$fastcgi|g" host/nginx.conf > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$fastcgi" &
trap 'kill $! 2>/dev/null; rm -rf "$run"' EXIT
nginx -e "$run/error.log" -c "$run/nginx.conf" -g 'daemon off;'
