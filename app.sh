#!/bin/bash
# The program's one script.
#   ./app.sh test    installs what is missing, builds, runs the tests
#   ./app.sh start   starts PostgreSQL, the ODBC DSN and the web server (http://127.0.0.1:$PORT/Default.aspx)
#   ./app.sh stop    stops what start started
#   ./app.sh install | build
# Settings (environment): PORT (8080), PGPORT (55432), FCGI_PORT (9080), RUN_DIR (.run: database cluster, DSN, logs)
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=${RUN_DIR:-$ROOT/.run}
PORT=${PORT:-8080}
PGPORT=${PGPORT:-55432}
FCGI_PORT=${FCGI_PORT:-9080}
PG=/usr/lib/postgresql/15/bin

install() {
  local pkgs="mono-complete mono-fastcgi-server4 nginx-light postgresql unixodbc odbc-postgresql fonts-dejavu-core cups cups-client printer-driver-cups-pdf"
  local missing=$(for p in $pkgs; do dpkg -s $p >/dev/null 2>&1 || echo $p; done)
  if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
  fi
}

build() {
  dotnet build web.csproj -nologo -v q
  dotnet build stubs/fatoora/fatoora.csproj -nologo -v q
}

as_pg() {
  if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

start() {
  mkdir -p "$RUN/pg" "$RUN/nginx" 002_Webroot/UploadFiles
  # a test certificate and secp256k1 key for signing e-invoices (conf/vat_config.txt), never a real one
  if [ ! -f 002_Webroot/conf/key.pem ]; then
    local key=$(openssl ecparam -name secp256k1 -genkey -noout)
    openssl req -new -x509 -days 3650 -subj "/CN=test e-invoice/O=test/C=SA" -key <(echo "$key") -out 002_Webroot/conf/cert.pem
    echo "$key" | grep -v -- ----- | tr -d '\n' > 002_Webroot/conf/key.pem
  fi
  if [ ! -f "$RUN/pg/PG_VERSION" ]; then
    [ "$(id -u)" = 0 ] && chown postgres "$RUN/pg"
    as_pg $PG/initdb -D "$RUN/pg" -U postgres --auth=trust -E UTF8 >/dev/null
  fi
  as_pg $PG/pg_ctl -D "$RUN/pg" -l "$RUN/pg/log" -o "-p $PGPORT -h 127.0.0.1 -k /tmp" -w start >/dev/null
  psql -h 127.0.0.1 -p $PGPORT -U postgres -Atc "select 1 from pg_database where datname='acc'" | grep -q 1 ||
    psql -h 127.0.0.1 -p $PGPORT -U postgres -qc "create database acc"
  # the DSN named in web.config's connection string
  cat > "$RUN/odbc.ini" <<EOF
[acc]
Driver=PostgreSQL Unicode
Servername=127.0.0.1
Port=$PGPORT
Database=acc
Username=postgres
EOF
  cat > "$RUN/nginx/nginx.conf" <<EOF
pid $RUN/nginx/pid;
error_log $RUN/nginx/error.log;
events {}
http {
  access_log off;
  client_max_body_size 20m;
  client_body_temp_path $RUN/nginx;
  fastcgi_temp_path $RUN/nginx;
  server {
    listen 127.0.0.1:$PORT;
    charset utf-8;
    root $ROOT/002_Webroot;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
EOF
  # print_pdf opens %SystemRoot%\fonts\Arial.ttf and arialbd.ttf: DejaVu (Arabic glyphs) under those names
  mkdir -p "$RUN/fonts"
  ln -sf /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf "$RUN/fonts/\\fonts\\Arial.ttf"
  ln -sf /usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf "$RUN/fonts/\\fonts\\arialbd.ttf"
  # the barcode labels open ~/Content/times.ttf
  mkdir -p 002_Webroot/Content
  ln -sf /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf 002_Webroot/Content/times.ttf
  # the receipt printer: CUPS queue "thermal" writing each job as a PDF file into $RUN/thermal
  mkdir -p "$RUN/thermal"
  if ! lpstat -r | grep -q "scheduler is running"; then
    setsid /usr/sbin/cupsd -f > /dev/null 2>&1 < /dev/null &
    echo $! > "$RUN/cupsd.pid"
    for i in $(seq 50); do lpstat -r | grep -q "scheduler is running" && break; sleep 0.2; done
  fi
  echo "Out $RUN/thermal" > /etc/cups/cups-pdf-thermal.conf
  lpadmin -p thermal -E -v cups-pdf:/thermal -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
  # Debian's xsp4 does not run on its Mono 6.8, so the FastCGI server of the same package family serves the site behind nginx
  # stubs/fatoora: the e-invoice SDK command that ubl_xml starts through cmd.exe
  PATH="$ROOT/stubs/fatoora:$PATH" SystemRoot="$RUN/fonts/" ODBCINI="$RUN/odbc.ini" setsid fastcgi-mono-server4 /applications=/:"$ROOT/002_Webroot" /socket=tcp:127.0.0.1:$FCGI_PORT \
    > "$RUN/web.log" 2>&1 < /dev/null &
  echo $! > "$RUN/web.pid"
  nginx -c "$RUN/nginx/nginx.conf"
  echo "http://127.0.0.1:$PORT/Default.aspx"
}

stop() {
  [ -f "$RUN/nginx/pid" ] && nginx -c "$RUN/nginx/nginx.conf" -s stop || true
  if [ -f "$RUN/web.pid" ]; then
    local pid=$(cat "$RUN/web.pid")
    kill $pid 2>/dev/null && while kill -0 $pid 2>/dev/null; do sleep 0.2; done
    rm -f "$RUN/web.pid"
  fi
  [ -f "$RUN/cupsd.pid" ] && kill $(cat "$RUN/cupsd.pid") 2>/dev/null && rm -f "$RUN/cupsd.pid" || true
  [ -f "$RUN/pg/postmaster.pid" ] && as_pg $PG/pg_ctl -D "$RUN/pg" -m fast -w stop >/dev/null || true
}

run_tests() {
  install
  build
  dotnet test tests/tests.csproj -nologo
}

case "$1" in
  install) install ;;
  build) build ;;
  start) start ;;
  stop) stop ;;
  test) run_tests ;;
  *) echo "usage: $0 test|start|stop|install|build"; exit 2 ;;
esac
