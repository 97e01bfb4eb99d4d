#!/bin/bash
# Builds the site, makes src/App_Data/app.db from schema.sql if it is missing, and serves the site
# at http://127.0.0.1:$PORT/ (default 8080) through nginx and fastcgi-mono-server4 until stopped.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
dotnet build src -nologo -v q
[ -f src/App_Data/app.db ] || sqlite3 src/App_Data/app.db < src/App_Data/schema.sql
run=$(mktemp -d)
fport=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:$PORT;
    root $PWD/src;
    index default.aspx;
    location / {
      fastcgi_pass 127.0.0.1:$fport;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:$fport &
nginx -p "$run" -c "$run/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "Serving http://127.0.0.1:$PORT/"
wait
