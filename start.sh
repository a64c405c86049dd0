#!/usr/bin/env bash
# Starts the school API stand-in and the app on this machine, wired to each other, and prints the
# address to open in a browser. The settings come from the environment; a key and a secret not set
# there are made once and kept in .settings (not tracked).
set -euo pipefail
cd "$(dirname "$0")"
[ -f .settings ] || printf 'MERCURY_API_KEY=%s\nMERCURY_SECRET=%s\n' "$(od -An -N16 -tx1 /dev/urandom | tr -d ' \n')" "$(od -An -N16 -tx1 /dev/urandom | tr -d ' \n')" > .settings
set -a; . ./.settings; set +a
export MERCURY_BASE_URL=${MERCURY_BASE_URL:-http://127.0.0.1:5080}
export STUDENTAPP_PORT=${STUDENTAPP_PORT:-5090}
dotnet build Mercury.sln -v q -nologo
dotnet run --no-build --project stubs/SchoolApi &
trap 'kill $! 2>/dev/null' EXIT
dotnet run --no-build --project 002_StudentApp/src
