#!/usr/bin/env bash
# Builds the program and its stand-ins, starts the stand-ins of stubs/ on 127.0.0.1, then runs the
# program under Mono (arguments are passed on: /silent, /silentimport; /service runs it under
# mono-service). Stand-ins:
#   SQL Server: 127.0.0.1,14330, login sa, password Sage#2026, sample bases PAIE_ALPHA and PAIE_BETA
#   PelvaRix API: http://127.0.0.1:8085/, key demo-key, data stubs/api-data.json; what the program
#   sends is kept in $PELVARIX_RECEIVED (default: the temporary folder of this run)
#   update feed: http://127.0.0.1:8085/update.xml, version $PELVARIX_FEED_VERSION (default 1.0.0.0)
#   msiexec: stubs/msiexec first on PATH, records its arguments in $MSIEXEC_LOG
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/PelvaRix.csproj -nologo -v q
dotnet build stubs/PelvaRix.Stubs.csproj -nologo -v q
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$work"' EXIT
stub() { dotnet stubs/bin/Debug/net10.0/PelvaRix.Stubs.dll "$@" > "$work/$1.log" & }
stub sql --port 14330 --login sa --password 'Sage#2026' --data "$work/bases" --sample stubs/sample
stub api --port 8085 --key demo-key --data stubs/api-data.json --out "${PELVARIX_RECEIVED:-$work/received}" \
  --version "${PELVARIX_FEED_VERSION:-1.0.0.0}"
for _ in $(seq 100); do grep -q listening "$work/sql.log" && grep -q listening "$work/api.log" && break; sleep 0.2; done
exe=src/bin/Debug/net48/PelvaRix.exe
sed -i 's#<value>https://[^<]*/update.xml</value>#<value>http://127.0.0.1:8085/update.xml</value>#' "$exe.config"
export PATH="$PWD/stubs:$PATH" MSIEXEC_LOG="${MSIEXEC_LOG:-${TMPDIR:-/tmp}/msiexec.log}" MONO_IOMAP=all
if [ "${1:-}" = /service ]; then
  MONO_EVENTLOG_TYPE="${MONO_EVENTLOG_TYPE:-local:${TMPDIR:-/tmp}/pelvarix-eventlog}" \
    mono-service --no-daemon "-l:$work/service.lock" "$exe" /service
else
  mono "$exe" "$@"
fi
