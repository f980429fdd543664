#!/usr/bin/env bash
# Builds and runs the example under Mono; an optional argument names its working folder.
set -u
cd "$(dirname "$0")"
dotnet build example/BellaVia.Example.csproj -c Release -v q -nologo >/dev/null || exit 1
export MONO_IOMAP=all
exec mono example/bin/Release/net48/BellaVia.Example.exe "$@"
