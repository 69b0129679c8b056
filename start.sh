#!/usr/bin/env bash
# Builds WQeditor.dll into site/bin/ and serves site/ on http://127.0.0.1:$WQEDITOR_PORT/
# with fastcgi-mono-server4 (on 127.0.0.1:$WQEDITOR_FASTCGI_PORT) behind nginx. Runs until stopped (Ctrl+C).
set -euo pipefail
port=${WQEDITOR_PORT:-8080}
fastcgi=${WQEDITOR_FASTCGI_PORT:-9080}
root=$(cd "$(dirname "$0")" && pwd)
site=$root/site
dotnet build "$root/WQeditor.csproj" -nologo -v quiet -clp:ErrorsOnly
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fastcgi;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fastcgi &
nginx -c "$run/nginx.conf" -e "$run/error.log" &
echo "WQeditor example: http://127.0.0.1:$port/Default.aspx"
wait
