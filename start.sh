#!/bin/bash
# Serves the site at http://127.0.0.1:$PORT/ until stopped: fastcgi-mono-server4 on port $FCGI behind nginx.
cd "$(dirname "$0")"
PORT=${PORT:-8080} FCGI=${FCGI:-9000}
[ -f App_Data/MF.db ] || sqlite3 App_Data/MF.db < App_Data/MF.sql
sed "s|ROOT|$PWD|g; s|PORT|$PORT|; s|FCGI|$FCGI|" nginx.conf > App_Data/nginx.conf
trap 'kill $(jobs -p) 2>/dev/null' EXIT
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:$FCGI &
nginx -c "$PWD/App_Data/nginx.conf" -g 'daemon off;' &
wait
