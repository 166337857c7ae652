#!/usr/bin/env bash
# Publishes the layout the tray agent expects into dist/: agent (SelmeTix.WinAgent.exe with
# Resources/logo.ico), admin, client and db (the SQLite file and file sources' data: $DataDirectory$).
# Each site's publish also leaves its apphost as <name>.exe, the name the agent starts and finds.
set -e
cd "$(dirname "$0")"
dotnet publish src/SelmeTix.WinAgent/SelmeTix.WinAgent.csproj -c Release -o dist/agent
dotnet publish src/SelmeTix.WebAdmin/SelmeTix.WebAdmin.csproj -c Release -o dist/admin
dotnet publish src/SelmeTix.WebClient/SelmeTix.WebClient.csproj -c Release -o dist/client
mkdir -p dist/db
