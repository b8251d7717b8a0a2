#!/usr/bin/env bash
# Starts Sammmvc on this machine: the API stand-in (stubs/sammapi), fastcgi-mono-server4 with the
# web application (src/) and nginx in front. Ctrl-C (or SIGTERM) stops all three.
# Settings (environment): PORT (web, 8080), API_PORT (8081), FCGI_PORT (9000),
# RUN_DIR (./run: logs, nginx files, database), SAMM_BD (database file, $RUN_DIR/samm.db).
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}; API_PORT=${API_PORT:-8081}; FCGI_PORT=${FCGI_PORT:-9000}
RUN_DIR=${RUN_DIR:-$ROOT/run}
export SAMM_BD=${SAMM_BD:-$RUN_DIR/samm.db}
export MONO_IOMAP=all
SITE="$RUN_DIR/site"
mkdir -p "$RUN_DIR/nginx" "$SITE/App_Data" /tmp/samm-correo
dotnet build "$ROOT/Sammmvc.slnx" -nologo -v q
cat > "$SITE/App_Data/local.config" <<CFG
<appSettings>
  <add key="urlSAMMAPI" value="http://127.0.0.1:$API_PORT/" />
  <add key="sitioAutenticacion" value="http://127.0.0.1:$API_PORT/" />
  <add key="sitioFisico" value="$SITE/" />
  <add key="licencia" value="" />
  <add key="bdSamm" value="$SAMM_BD" />
</appSettings>
CFG
cat > "$RUN_DIR/nginx/nginx.conf" <<CFG
daemon off;
pid $RUN_DIR/nginx/nginx.pid;
error_log $RUN_DIR/nginx/error.log;
events { worker_connections 64; }
http {
  access_log $RUN_DIR/nginx/access.log;
  client_body_temp_path $RUN_DIR/nginx/body; fastcgi_temp_path $RUN_DIR/nginx/fastcgi;
  proxy_temp_path $RUN_DIR/nginx/proxy; uwsgi_temp_path $RUN_DIR/nginx/uwsgi; scgi_temp_path $RUN_DIR/nginx/scgi;
  include /etc/nginx/mime.types;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/src;
    location /Scripts/ { }
    location /archivos/ { root $SITE; }
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CFG
# The application runs from a folder of links to src/: ASP.NET would compile src/App_Code again at
# run time, and those classes are already in bin/Sammmvc.dll.
for f in Views Scripts Global.asax Web.config; do ln -sfn "$ROOT/src/$f" "$SITE/$f"; done
rm -rf "$SITE/bin"; cp -r "$ROOT/src/bin" "$SITE/bin"
[ -d "$SITE/archivos" ] || cp -r "$ROOT/src/archivos" "$SITE/archivos"
pids=()
stop() { kill "${pids[@]}" 2>/dev/null || true; wait 2>/dev/null || true; }
trap 'stop; exit 0' INT TERM
trap stop EXIT
mono "$ROOT/stubs/sammapi/bin/Debug/net48/sammapi.exe" "http://127.0.0.1:$API_PORT/" "$SITE/" > "$RUN_DIR/sammapi.log" 2>&1 & pids+=($!)
(cd "$SITE" && exec fastcgi-mono-server4 /socket=tcp:127.0.0.1:$FCGI_PORT /applications=/:"$SITE/") > "$RUN_DIR/fastcgi.log" 2>&1 & pids+=($!)
nginx -c "$RUN_DIR/nginx/nginx.conf" > "$RUN_DIR/nginx.log" 2>&1 & pids+=($!)
echo "Sammmvc: http://127.0.0.1:$PORT/  (API stand-in http://127.0.0.1:$API_PORT/, logs in $RUN_DIR)"
wait
