#!/usr/bin/env bash
# Publishes the layout the tray agent expects into dist/: agent (SelmeTix.WinAgent.exe with
# Resources/logo.ico), admin, client and db (the SQLite file and file sources' data: $DataDirectory$).
# The agent starts each site as <folder>/<name>.exe and finds it by that process name, so each
# site's apphost is renamed to <name>.exe (the apphost finds <name>.dll beside it by itself).
set -e
cd "$(dirname "$0")"
dotnet publish 010_SelmeTixWinAgent/src/SelmeTix.WinAgent.csproj -c Release -o dist/agent
for site in admin:008_SelmeTix/src/SelmeTix.WebAdmin client:009_SelmeTixWebClient/src/SelmeTix.WebClient; do
  folder=${site%%:*}; project=${site#*:}; name=$(basename "$project")
  dotnet publish "$project.csproj" -c Release -o "dist/$folder"
  mv -f "dist/$folder/$name" "dist/$folder/$name.exe"
done
mkdir -p dist/db
