# 010 runtime: its session tables, and <Home>/BRANELOR_html30 as the start page's web root (its bin/ is the
# build output; the html templates are read there) with the debugger's images in <Home>/images.
set -e
mariadb -e "CREATE DATABASE IF NOT EXISTS metaphor_sessions30 CHARACTER SET utf8mb4"
mariadb metaphor_sessions30 < "$REPO/com.alrerel.mcm.BRANELOR/src/sql/session.sql"
web="$MCM_HOME/BRANELOR_html30"
mkdir -p "$web" "$REPO/com.alrerel.mcm.BRANELOR/BRANELOR_html30/bin"
for f in "$REPO"/com.alrerel.mcm.BRANELOR/BRANELOR_html30/*; do
  # Folders are linked; files are copied (Mono serves a linked file cut to the link's length).
  if [ -d "$f" ]; then ln -sfn "$f" "$web/$(basename "$f")"; else cp --remove-destination "$f" "$web/"; fi
done
ln -sfn "$REPO/com.alrerel.mcm.BRANELOR/images" "$MCM_HOME/images"
