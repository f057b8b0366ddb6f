# 006 DorviVel: <Home>/DorviVel is the dashboard's web root (its bin/ is the build output).
set -e
web="$MCM_HOME/DorviVel"
mkdir -p "$web" "$REPO/WelneNix/src/DorviVel/bin"
for f in "$REPO"/WelneNix/src/DorviVel/* "$REPO"/WelneNix/src/Pages "$REPO"/WelneNix/src/Controls; do
  case "$f" in *.cs) continue;; esac
  # Folders are linked; files are copied (Mono serves a linked file cut to the link's length,
  # and the linker rewrites the deployed web.config).
  if [ -d "$f" ]; then ln -sfn "$f" "$web/$(basename "$f")"; else cp --remove-destination "$f" "$web/"; fi
done
