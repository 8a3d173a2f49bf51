#!/usr/bin/env bash
# Starts the stand-ins the service needs, from the repository's root: the ERP database
# (stubs/erp-db.sh) and the webshop's web service (stubs/ObrodexWebStub, data in shop-data/).
set -e
cd "$(dirname "$0")/.."
bash stubs/erp-db.sh
if ! (exec 3<>/dev/tcp/127.0.0.1/18733) 2>/dev/null; then
  dotnet build -v q -nologo stubs/ObrodexWebStub >/dev/null
  nohup mono stubs/ObrodexWebStub/bin/Debug/net48/ObrodexWebStub.exe >shop-data.log 2>&1 &
  for _ in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/18733) 2>/dev/null && break; sleep 1; done
fi
echo "Web service stand-in on http://127.0.0.1:18733/, data in shop-data/shop.xml"
