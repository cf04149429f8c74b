#!/usr/bin/env bash
# Starts the add-in the way its users run it: builds when needed, starts the agent stand-in, runs
# the Outlook host (commands on standard input, see README) and stops the agent when the host ends.
# Usage: bash start.sh [MAIL_STORE_FOLDER]   (default: mailstore)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
exe="$here/stubs/OutlookHost/bin/Debug/net48/OutlookHost.exe"
if [ ! -f "$exe" ] || [ -n "$(find "$here/src" "$here/stubs" -newer "$exe" \( -name '*.cs' -o -name '*.resx' -o -name '*.html' \) -print -quit)" ]; then
  dotnet build "$here/stubs/OutlookHost/OutlookHost.csproj" -nologo -v q >&2
fi
export AGENT_APP_PATH="$here/stubs/agent" MONO_IOMAP=all MONO_WINFORMS_XIM_STYLE=disabled
python3 "$AGENT_APP_PATH/agent.py" serve >&2 &
agent=$!
trap 'kill $agent 2>/dev/null || true' EXIT
run=(mono "$exe" "${1:-mailstore}")
[ -n "${DISPLAY:-}" ] || run=(xvfb-run -a "${run[@]}")
"${run[@]}"
