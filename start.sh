#!/usr/bin/env bash
# Builds the program and opens its window under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/PelvaRix.csproj -nologo -v q
MONO_IOMAP=all mono src/bin/Debug/net48/PelvaRix.exe "$@"
