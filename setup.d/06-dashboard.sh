# 006 DorviVel: <Home>/DorviVel is the dashboard's web root (its bin/ is the build output).
set -e
web="$MCM_HOME/DorviVel"
mkdir -p "$web" "$REPO/006_WelneNix/src/DorviVel/bin"
for f in "$REPO"/006_WelneNix/src/DorviVel/* "$REPO"/006_WelneNix/src/Pages "$REPO"/006_WelneNix/src/Controls; do
  case "$f" in *.cs) continue;; esac
  ln -sfn "$f" "$web/$(basename "$f")"
done
