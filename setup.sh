#!/usr/bin/env bash
# One-time setup of a fresh Debian machine for Back end, run as root from the repository:
#   bash setup.sh
# Installs Mono and the services, registers the ODBC driver, starts MariaDB, writes the
# application home and its registry key, then runs the parts' own steps in setup.d/.
set -e -o pipefail
REPO=$(cd "$(dirname "$0")" && pwd)
MCM_HOME=${MCM_HOME:-/srv/mcm30}
export REPO MCM_HOME

packages="mono-complete mono-mcs mono-fastcgi-server4 nginx-light xvfb xauth unixodbc odbc-mariadb mariadb-server mariadb-client libgdiplus"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $packages
fi

# The connection strings the code builds name this driver.
driver=$(find /usr/lib -name libmaodbc.so | head -1)
odbcinst -i -d -r <<INI
[MySQL ODBC 3.51 Driver]
Description=MariaDB Connector/ODBC
Driver=$driver
INI

# MariaDB, root with an empty password on localhost (socket and TCP).
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start
fi
for i in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
mariadb -e "ALTER USER root@localhost IDENTIFIED VIA mysql_native_password USING PASSWORD('') OR unix_socket; FLUSH PRIVILEGES;"

# The application home and the registry key that points at it.
mkdir -p "$MCM_HOME"/applications/production "$MCM_HOME"/applications/development \
  "$MCM_HOME"/grammars "$MCM_HOME"/bin "$MCM_HOME"/logs
csharp -e 'Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Metaphor Solutions\MCM30").SetValue("Home", "'"$MCM_HOME"'");' >/dev/null

# Each part's own steps (schema, web roots, registry values).
for step in "$REPO"/setup.d/*.sh; do
  [ -e "$step" ] && bash "$step"
done
echo "setup done: home $MCM_HOME"
