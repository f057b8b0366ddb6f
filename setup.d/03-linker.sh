# 003 linker: its tables in the session database (application databases are made by the link),
# and the Greek grammar folders with the upper-case names the grammar URLs use.
set -e
mariadb -e "CREATE DATABASE IF NOT EXISTS metaphor_sessions30 CHARACTER SET utf8mb4"
mariadb metaphor_sessions30 < "$REPO/LinkMCM30/src/sql/session.sql"
for d in vxml osr2 jsgf; do
  mkdir -p "$MCM_HOME/grammars/el-GR/$d"
  ln -sfn "$d" "$MCM_HOME/grammars/el-GR/${d^^}"
done
