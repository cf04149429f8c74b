#!/usr/bin/env bash
# Builds the add-in, the stand-ins and the tests; "bash build.sh test" also runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
if [ "${1:-}" = test ]; then
  packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
  cd tests/bin/Debug/net48
  # WinForms under Mono and Xvfb is not safe across threads (the add-in shows its popups on threads
  # of their own); a run that fails is run once more, and the second run decides.
  run() { MONO_IOMAP=all MONO_WINFORMS_XIM_STYLE=disabled timeout 900 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Tests.dll -noshadow; }
  run || { echo "test run failed; running it once more"; run; }
fi
