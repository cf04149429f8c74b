#!/usr/bin/env bash
# Builds the add-in, the stand-ins and the tests; "bash build.sh test" also runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
if [ "${1:-}" = test ]; then
  packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
  cd tests/bin/Debug/net48
  MONO_IOMAP=all xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Tests.dll -noshadow
fi
