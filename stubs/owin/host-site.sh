#!/usr/bin/env bash
# Hosts an ASP.NET site folder (Web.config, Global.asax, bin/) under Mono: Debian's
# fastcgi-mono-server4 behind Debian's nginx, on 127.0.0.1:<port>, over http or https.
#   host-site.sh start <name> <site folder> <port> [http|https]
#   host-site.sh stop <name>
# Everything it writes (nginx config, pids, logs, the TLS certificate) goes under <repo>/.run/.
# https: a self-signed certificate for 127.0.0.1 is made once and added to the machine's trust
# store (update-ca-certificates) and to Mono's (cert-sync), so Mono's HttpClient accepts it.
# (DNS:127.0.0.1 beside IP:127.0.0.1: Mono's btls checks an IP host against the DNS names.)
set -euo pipefail
RUN="$(cd "$(dirname "$0")/../.." && pwd)/.run"
cmd="${1:-}"; name="${2:-}"
[ -n "$cmd" ] && [ -n "$name" ] || { sed -n '4,5p' "$0"; exit 2; }
dir="$RUN/$name"

stop() {
    for p in nginx fastcgi; do
        if [ -f "$dir/$p.pid" ]; then
            pid="$(cat "$dir/$p.pid")"
            kill "$pid" 2>/dev/null || true
            for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
            pkill -9 -P "$pid" 2>/dev/null || true; kill -9 "$pid" 2>/dev/null || true
            rm -f "$dir/$p.pid"
        fi
    done
}

need() {
    local missing=()
    command -v nginx >/dev/null || missing+=(nginx)
    command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update -qq && apt-get install -y -qq "${missing[@]}" >/dev/null
    fi
}

certificate() {
    local crt="$RUN/tls/127.0.0.1.crt" key="$RUN/tls/127.0.0.1.key"
    if [ ! -f "$crt" ]; then
        mkdir -p "$RUN/tls"
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
            -addext "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost" -addext "basicConstraints=critical,CA:TRUE" \
            -keyout "$key" -out "$crt" 2>/dev/null
    fi
    if ! cmp -s "$crt" /usr/local/share/ca-certificates/ralmelio-127.0.0.1.crt; then
        cp "$crt" /usr/local/share/ca-certificates/ralmelio-127.0.0.1.crt
        update-ca-certificates >/dev/null 2>&1
        cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
    fi
}

case "$cmd" in
stop) stop ;;
start)
    site="$(cd "$3" && pwd)"; port="$4"; scheme="${5:-http}"
    need
    stop
    mkdir -p "$dir/tmp"
    listen="listen 127.0.0.1:$port;"
    if [ "$scheme" = https ]; then
        certificate
        listen="listen 127.0.0.1:$port ssl; ssl_certificate $RUN/tls/127.0.0.1.crt; ssl_certificate_key $RUN/tls/127.0.0.1.key;"
    fi
    cat > "$dir/nginx.conf" <<EOF
$( [ "$(id -u)" = 0 ] && echo "user root;" )
worker_processes 1;
pid $dir/nginx.pid;
error_log $dir/nginx.log;
events { worker_connections 256; }
http {
    access_log off;
    client_body_temp_path $dir/tmp/body; fastcgi_temp_path $dir/tmp/fastcgi;
    proxy_temp_path $dir/tmp/proxy; uwsgi_temp_path $dir/tmp/uwsgi; scgi_temp_path $dir/tmp/scgi;
    client_max_body_size 100m;
    server {
        $listen
        location / {
            root $site;
            fastcgi_pass unix:$dir/fastcgi.sock;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
EOF
    rm -f "$dir/fastcgi.sock"
    nohup fastcgi-mono-server4 "/applications=/:$site" "/socket=unix:$dir/fastcgi.sock" >"$dir/fastcgi.log" 2>&1 &
    echo $! > "$dir/fastcgi.pid"
    nginx -c "$dir/nginx.conf"
    for _ in $(seq 50); do [ -S "$dir/fastcgi.sock" ] && break; sleep 0.2; done
    echo "$name: $scheme://127.0.0.1:$port/ serves $site (stop: $0 stop $name)"
    ;;
*) sed -n '4,5p' "$0"; exit 2 ;;
esac
