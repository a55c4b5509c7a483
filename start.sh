#!/usr/bin/env bash
# Starts the SenseLink stand-in on http://localhost:5100 and the service on http://localhost:5000 (brings up PostgreSQL and the placeholder certificate fonts first). "bash start.sh db" only does that bring-up.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
# EPPlus's AutoFit (Excel exports) measures text with System.Drawing, which needs GDI+ (libgdiplus) on Linux.
if ! ldconfig -p | grep libgdiplus >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y libgdiplus
fi
pg_lsclusters -h | grep -q online || service postgresql start
until pg_isready -q -h localhost; do sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
# Placeholder certificate fonts "Microsoft YaHei" (msyh.ttc) and "NSimSun" (simsun.ttc), see README.
if [ ! -f host/App_Data/fonts/simsun.ttc ] || [ ! -f /usr/local/share/fonts/school/simsun.ttc ]; then
  if [ ! -f /usr/share/fonts/truetype/wqy/wqy-microhei.ttc ] || ! /usr/bin/python3 -c 'import fontTools' 2>/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y fonts-wqy-microhei python3-fonttools
  fi
  /usr/bin/python3 stubs/Fonts/placeholder_fonts.py host/App_Data/fonts /usr/local/share/fonts/school
fi
[ "${1:-}" = db ] && exit 0
dotnet run --project stubs/SenseLink --urls http://localhost:5100 &
stub=$!
trap 'kill $stub' EXIT
dotnet run --project host --urls http://localhost:5000
