#!/usr/bin/env bash
# Builds and runs the back end here: PostgreSQL (cluster in .data/), the site under Mono's
# FastCGI server behind nginx, all on 127.0.0.1.
#   ./run.sh start   installs what is missing, builds, starts the database and the site
#   ./run.sh stop    stops what start started
#   ./run.sh test    starts over a fresh database, runs tests/, stops
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
data=$root/.data
pgbin=/usr/lib/postgresql/15/bin
pgport=5433
fcgiport=9000
port=${PORT:-8080}
url=http://127.0.0.1:$port

instalar() {
  local falta=()
  command -v mono >/dev/null || falta+=(mono-runtime)
  command -v mcs >/dev/null || falta+=(mono-mcs)
  command -v fastcgi-mono-server4 >/dev/null || falta+=(mono-fastcgi-server4)
  [ -f /usr/lib/mono/4.5/System.Web.Mvc.dll ] || falta+=(libmono-system-web-mvc3.0-cil)
  command -v nginx >/dev/null || [ -x /usr/sbin/nginx ] || falta+=(nginx-light)
  [ -x $pgbin/postgres ] || falta+=(postgresql-15)
  command -v curl >/dev/null || falta+=(curl)
  if [ ${#falta[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${falta[@]}" >/dev/null
  fi
}

comopg() { if [ "$(id -u)" = 0 ]; then (cd / && runuser -u postgres -- "$@"); else "$@"; fi; }
sqlpg() { PGOPTIONS="-c client_min_messages=warning" $pgbin/psql -q -h 127.0.0.1 -p $pgport -U postgres -v ON_ERROR_STOP=1 "$@"; }

# PostgreSQL's folder (cluster in pg/, socket, log): .data/, unless postgres cannot reach the clone
# (one under /root, say), when it is a folder of /var/tmp named after the clone.
pgdir=$data
lugarpg() {
  mkdir -p "$data"
  if [ "$(id -u)" = 0 ]; then
    runuser -u postgres -- test -x "$data" || pgdir=/var/tmp/backend-pg-$(printf %s "$root" | md5sum | cut -c1-8)
    mkdir -p "$pgdir" && chown postgres "$pgdir"
  fi
}

base() {
  lugarpg
  if [ ! -f "$pgdir/pg/PG_VERSION" ]; then
    comopg $pgbin/initdb -D "$pgdir/pg" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
  fi
  comopg $pgbin/pg_ctl -D "$pgdir/pg" status >/dev/null || comopg $pgbin/pg_ctl -D "$pgdir/pg" -l "$pgdir/pg.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $pgport -k $pgdir" start >/dev/null
  [ "${1:-}" = nueva ] && sqlpg -c "drop database if exists backend"
  if [ -z "$(sqlpg -tAc "select 1 from pg_roles where rolname = 'backend'")" ]; then
    sqlpg -c "create role backend login password 'backend'"
  fi
  if [ -z "$(sqlpg -tAc "select 1 from pg_database where datname = 'backend'")" ]; then
    sqlpg -c "create database backend owner backend"
  fi
  # Tables are kept; the functions are made anew in schema proc at each start.
  for f in "$root"/src/BD/*.sql; do
    sqlpg -U backend -d backend -f "$f" >/dev/null
  done
}

sitio() {
  mkdir -p "$data/nginx"
  cat > "$data/nginx.conf" <<NGINX
worker_processes 1;
pid $data/nginx.pid;
error_log $data/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $data/nginx/body;
  proxy_temp_path $data/nginx/proxy;
  fastcgi_temp_path $data/nginx/fastcgi;
  uwsgi_temp_path $data/nginx/uwsgi;
  scgi_temp_path $data/nginx/scgi;
  server {
    listen 127.0.0.1:$port;
    root $root/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgiport;
    }
  }
}
NGINX
  # Already running: the build and the functions are new, the site picks the build up itself.
  [ -f "$data/fastcgi.pid" ] && kill -0 "$(cat "$data/fastcgi.pid")" 2>/dev/null && return 0
  nohup fastcgi-mono-server4 /applications=/:"$root/src/" /socket=tcp:127.0.0.1:$fcgiport \
    > "$data/fastcgi.log" 2>&1 &
  echo $! > "$data/fastcgi.pid"
  /usr/sbin/nginx -c "$data/nginx.conf" -p "$data"
  for _ in $(seq 120); do
    curl -sf -o /dev/null "$url/" && return 0
    sleep 1
  done
  echo "the site did not answer at $url (see $data/fastcgi.log)" >&2
  return 1
}

start() {
  instalar
  dotnet build "$root/src/Backend.csproj" -nologo -v q
  base "${1:-}"
  sitio
  echo "the site answers at $url"
}

stop() {
  [ -f "$data/nginx.pid" ] && /usr/sbin/nginx -c "$data/nginx.conf" -p "$data" -s quit 2>/dev/null || true
  [ -f "$data/fastcgi.pid" ] && kill "$(cat "$data/fastcgi.pid")" 2>/dev/null || true
  rm -f "$data/fastcgi.pid"
  [ -d "$data" ] && lugarpg
  [ -f "$pgdir/pg/postmaster.pid" ] && comopg $pgbin/pg_ctl -D "$pgdir/pg" -w stop >/dev/null || true
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  test)
    trap stop EXIT
    start nueva
    SITE_URL=$url dotnet test "$root/tests" -nologo
    ;;
  *) echo "usage: ./run.sh start|stop|test" >&2; exit 2 ;;
esac
