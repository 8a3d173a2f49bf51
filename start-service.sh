#!/usr/bin/env bash
# Builds, starts the stand-ins and starts instance N (default 1) of the service under
# mono-service in dist/services/N. A new instance folder gets the shipped config files; an
# existing one keeps its own. Stop it with: kill -TERM $(cat dist/obrodex-N.lock)
set -e
cd "$(dirname "$0")"
n=${1:-1}
dir=$PWD/dist/services/$n
dotnet build -v q -nologo OBRODEX.slnx >/dev/null
bash stubs/start.sh
mkdir -p "$dir" dist/eventlog
cp BrataNo/bin/Debug/net48/obrodex-ws.exe "$dir/"
cp -n BrataNo/bin/Debug/net48/{obrodex-ws.exe.config,obrodex.config,obrodex-license.lic} "$dir/"
export MONO_IOMAP=all ODBCINI=$PWD/stubs/odbc.ini MONO_EVENTLOG_TYPE=local:$PWD/dist/eventlog
mono-service -d:"$dir" -l:"$PWD/dist/obrodex-$n.lock" "$dir/obrodex-ws.exe"
echo "Service $n started in $dir; its log: $dir/obrodex.log, event log: dist/eventlog/"
