#!/usr/bin/env bash
# Serves one ASP.NET web root under nginx + fastcgi-mono-server4 on http://localhost:${WEB_PORT:-8080}<vpath>/
#   bash start-web.sh <vpath> <web root> <fastcgi port>      e.g. bash start-web.sh /DorviVel /srv/mcm30/DorviVel 9001
set -e
vpath=$1; root=$(cd "$2" && pwd -P); fport=$3; port=${WEB_PORT:-8080}
name=$(echo "$vpath" | tr -c 'A-Za-z0-9\n' '_')
mkdir -p /etc/nginx/mcm.d
cat > /etc/nginx/sites-enabled/mcm <<CONF
server {
  listen 127.0.0.1:$port;
  include /etc/nginx/mcm.d/*.conf;
}
CONF
cat > /etc/nginx/mcm.d/$name.conf <<CONF
location $vpath/ {
  alias $root/;
  fastcgi_pass 127.0.0.1:$fport;
  include fastcgi_params;
  fastcgi_param SCRIPT_FILENAME \$request_filename;
  fastcgi_param PATH_INFO "";
}
CONF
pkill -f "fastcgi-mono-server4.exe.*tcp:127.0.0.1:$fport" || true
for i in $(seq 30); do [ -z "$(ss -Hltn "sport = :$fport")" ] && break; sleep 0.5; done
MONO_IOMAP=all LANG=C.UTF-8 nohup fastcgi-mono-server4 /applications=$vpath:$root/ \
  /socket=tcp:127.0.0.1:$fport /printlog=true > /tmp/fastcgi$name.log 2>&1 &
if pgrep -x nginx >/dev/null; then nginx -s reload; else nginx; fi
for i in $(seq 30); do
  (exec 3<>/dev/tcp/127.0.0.1/$fport) 2>/dev/null && break; sleep 0.5
done
echo "serving $root at http://localhost:$port$vpath/"
