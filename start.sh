#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1:8080/ until stopped.
set -e
cd "$(dirname "$0")"
dotnet build src
mkdir -p .run
trap 'exit' INT TERM
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c "$PWD/nginx.conf" -e stderr &
wait
