# 005 application editor: its database, the folders under the home it reads and writes, the sample
# application to edit, its web root under the home, unbuffered fastcgi (RecordPrompt streams) and / led
# to the frameset.
set -e
mariadb < "$REPO/MCM_application_editor/sql/mcm_editor.sql"
mkdir -p "$MCM_HOME"/applications/production "$MCM_HOME"/applications/development "$MCM_HOME"/audio \
  "$MCM_HOME"/editor/temp_wav "$MCM_HOME"/editor/delta "$MCM_HOME"/recordings
[ -e "$MCM_HOME/applications/production/sample.mcm" ] || [ ! -e "$REPO/sample/sample.mcm" ] || cp "$REPO/sample/sample.mcm" "$MCM_HOME/applications/production/"
mkdir -p "$REPO/MCM_application_editor/src/MCM_application_editor/bin"
ln -sfn "$REPO/MCM_application_editor/src/MCM_application_editor" "$MCM_HOME/MCM_application_editor"
mkdir -p /etc/nginx/mcm.d
cat > /etc/nginx/mcm.d/05-editor.conf <<'CONF'
fastcgi_buffering off;
location = /MCM_application_editor/ { return 302 /MCM_application_editor/Pages/MCM_application_editor.htm; }
CONF
