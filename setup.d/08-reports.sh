# 008 MCM_reports: <Home>/MCM_reports is the reports site's web root (its bin/ is the build output).
# AppDropDown lists the folders of registry MySQL Location + "data": <Home>/mysql/data links to MariaDB's datadir.
set -e
web="$MCM_HOME/MCM_reports"
mkdir -p "$web" "$REPO/MCM_reports/src/MCM_reports/bin" "$MCM_HOME/mysql"
for f in "$REPO"/MCM_reports/src/MCM_reports/* "$REPO"/MCM_reports/src/Reports; do
  case "$f" in *.cs) continue;; esac
  if [ -d "$f" ]; then ln -sfn "$f" "$web/$(basename "$f")"; else cp --remove-destination "$f" "$web/"; fi
done
ln -sfn "$(mysql -uroot -NBe 'select @@datadir')" "$MCM_HOME/mysql/data"
csharp -e 'Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\MySQL AB\MySQL Server 4.1").SetValue("Location", "'"$MCM_HOME"'/mysql/");' >/dev/null
