#!/usr/bin/env bash
# Builds the program and its stand-ins, starts the stand-ins of stubs/ on 127.0.0.1, then runs the
# program under Mono (arguments are passed on: /silent, /silentimport). Stand-ins:
#   SQL Server: 127.0.0.1,14330, login sa, password Sage#2026, sample bases PAIE_ALPHA and PAIE_BETA
#   PelvaRix API: http://127.0.0.1:8085/, key demo-key, data stubs/api-data.json; what the program
#   sends is kept in $PELVARIX_RECEIVED (default: the temporary folder of this run)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/PelvaRix.csproj -nologo -v q
dotnet build stubs/PelvaRix.Stubs.csproj -nologo -v q
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$work"' EXIT
stub() { dotnet stubs/bin/Debug/net10.0/PelvaRix.Stubs.dll "$@" > "$work/$1.log" & }
stub sql --port 14330 --login sa --password 'Sage#2026' --data "$work/bases" --sample stubs/sample
stub api --port 8085 --key demo-key --data stubs/api-data.json --out "${PELVARIX_RECEIVED:-$work/received}"
for _ in $(seq 100); do grep -q listening "$work/sql.log" && grep -q listening "$work/api.log" && break; sleep 0.2; done
MONO_IOMAP=all mono src/bin/Debug/net48/PelvaRix.exe "$@"
