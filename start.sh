#!/usr/bin/env bash
# Builds the service and the SQL Server stand-in and starts them, the service behind nginx on http://127.0.0.1:8080;
# Ctrl-C (or a TERM) stops what it started, by pid.
set -e
cd "$(dirname "$0")"
root=$PWD
dotnet build src/SAP_API.csproj -nologo -v q
dotnet build stubs/SqlServerStandIn.csproj -nologo -v q
mkdir -p run src/logs
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM
dotnet stubs/bin/Debug/net10.0/SqlServerStandIn.dll run/brand_data.db src/App_Data/brand_data.sql & pids+=($!)
(cd src && MONO_IOMAP=all exec fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000) & pids+=($!)
nginx -p "$root/" -c nginx.conf & pids+=($!)
wait
