#!/bin/bash
# Builds, makes a fresh database, serves the site on a free loopback port, runs the tests against it and stops the site.
cd "$(dirname "$0")"
rm -f src/App_Data/app.db
export PORT=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
export SITE_URL=http://127.0.0.1:$PORT/ SITE_DB=$PWD/src/App_Data/app.db
./start.sh & site=$!
curl -s -o /dev/null --retry 120 --retry-connrefused --retry-delay 1 "${SITE_URL}AjaxHandler.aspx"
dotnet test tests; status=$?
kill $site; wait $site
exit $status
