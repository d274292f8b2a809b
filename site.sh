#!/bin/bash
# Builds the module and the framework stand-in, lays out the site in SITE_DIR (outside the tracked
# tree: web.config and pages of the portal stand-in, the views, bin/, a working copy of the seed data
# and the settings) and serves it with fastcgi-mono-server4 behind nginx on 127.0.0.1:PORT, in the
# foreground until stopped.
#   ./site.sh [PORT]    PORT defaults to $PORT, else 8080; SITE_DIR to a folder under the temp dir.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-${PORT:-8080}}
SITE_DIR=${SITE_DIR:-${TMPDIR:-/tmp}/welririx-billing-site-$PORT}
RUN_DIR=$SITE_DIR.run
FASTCGI_PORT=$((PORT + 1000))

dotnet build "$ROOT/tests/Welririx.Billing.Tests.csproj" -nologo -v q -clp:ErrorsOnly

rm -rf "$SITE_DIR" "$RUN_DIR"
mkdir -p "$SITE_DIR/bin" "$SITE_DIR/App_Data" "$RUN_DIR/tmp"
cp "$ROOT"/stubs/portal/* "$ROOT"/src/*.aspx "$SITE_DIR/"
cp "$ROOT"/src/*.ascx "$SITE_DIR/" 2>/dev/null || true
cp "$ROOT"/src/bin/Debug/Welririx.*.dll "$SITE_DIR/bin/"
cp "$ROOT/src/App_Data/Welririx.xml" "$SITE_DIR/App_Data/"
cp "$ROOT/src/BillingBatchManager.config" "$SITE_DIR/"

cat > "$RUN_DIR/nginx.conf" <<CONF
worker_processes 1;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $RUN_DIR/tmp/body;
  fastcgi_temp_path $RUN_DIR/tmp/fastcgi;
  proxy_temp_path $RUN_DIR/tmp/proxy;
  uwsgi_temp_path $RUN_DIR/tmp/uwsgi;
  scgi_temp_path $RUN_DIR/tmp/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE_DIR;
    location = / { return 302 /Default.aspx; }
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

fastcgi-mono-server4 /applications=/:"$SITE_DIR" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$RUN_DIR/fastcgi.log" 2>&1 &
FASTCGI_PID=$!
nginx -c "$RUN_DIR/nginx.conf" -g 'daemon off;' &
NGINX_PID=$!
trap 'kill $NGINX_PID $FASTCGI_PID 2>/dev/null; wait 2>/dev/null' EXIT INT TERM
echo "Serving http://127.0.0.1:$PORT/ from $SITE_DIR"
wait
