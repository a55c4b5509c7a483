#!/usr/bin/env bash
# Builds and runs all tests (brings up PostgreSQL first).
set -euo pipefail
cd "$(dirname "$0")"
bash start.sh db
dotnet test School.sln
