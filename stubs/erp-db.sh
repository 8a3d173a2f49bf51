#!/usr/bin/env bash
# Stands in for the ERP database (an Access or SQL Server database behind an ODBC data source on
# Windows): initialises once and starts MariaDB on 127.0.0.1 with its own data folder in
# sql_mode MSSQL, creates the database "obrodex" from BrataNo/obrodex-erp.sql and starts
# top_proxy.py in front of it, which the data source in stubs/odbc.ini points at.
# Settings: ERP_DB_DIR (data folder), ERP_DB_PORT (MariaDB), ERP_PROXY_PORT (the proxy).
set -e
here=$(cd "$(dirname "$0")" && pwd)
dir=${ERP_DB_DIR:-$here/../.erp-db}
port=${ERP_DB_PORT:-3316}
proxy_port=${ERP_PROXY_PORT:-3317}
mkdir -p "$dir"
dir=$(cd "$dir" && pwd)
if [ ! -d "$dir/data/mysql" ]; then
  mariadb-install-db --no-defaults --user=root --datadir="$dir/data" --auth-root-authentication-method=normal >"$dir/install.log"
fi
if ! mariadb-admin --no-defaults -uroot -h127.0.0.1 -P"$port" ping >/dev/null 2>&1; then
  mariadbd --no-defaults --user=root --datadir="$dir/data" --bind-address=127.0.0.1 --port="$port" \
    --socket="$dir/mariadb.sock" --pid-file="$dir/mariadb.pid" --log-error="$dir/mariadb.err" \
    --sql-mode=MSSQL --character-set-server=utf8mb4 2>>"$dir/mariadb.err" &
  for _ in $(seq 60); do
    mariadb-admin --no-defaults -uroot -h127.0.0.1 -P"$port" ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb --no-defaults -uroot -h127.0.0.1 -P"$port" -e "CREATE DATABASE IF NOT EXISTS obrodex"
mariadb --no-defaults -uroot -h127.0.0.1 -P"$port" obrodex <"$here/../BrataNo/obrodex-erp.sql"
if ! (exec 3<>"/dev/tcp/127.0.0.1/$proxy_port") 2>/dev/null; then
  python3 "$here/top_proxy.py" "$proxy_port" "$port" >"$dir/proxy.log" 2>&1 &
  sleep 1
fi
echo "ERP database on 127.0.0.1:$port, through the TOP proxy on 127.0.0.1:$proxy_port"
