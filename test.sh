#!/usr/bin/env bash
# Installs what is missing, builds the solution, runs the tests under Mono.
# Last line: "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
need=0
command -v mono >/dev/null && command -v xvfb-run >/dev/null && command -v xauth >/dev/null || need=1
ls /usr/lib/libgdiplus.so* /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need=1
if [ "$need" = 1 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel libgdiplus xvfb xauth >/dev/null || exit 1
fi
dotnet build Backend.sln -c Debug -v q -nologo 2>&1 | grep -E "error|Build succeeded|Warn|Error" | grep -v "warning" | tail -40
[ "${PIPESTATUS[0]}" -eq 0 ] || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
[ -x stubs/start-services.sh ] && . stubs/start-services.sh
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
OUT=$(mktemp)
xvfb-run -a mono "$RUNNER" tests/Backend.Tests/bin/Debug/Backend.Tests.dll -noshadow -parallel none 2>&1 | tee "$OUT"
RC=${PIPESTATUS[0]}
[ "$(type -t stop_services)" = function ] && stop_services
LINE=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" "$OUT" | tail -1)
TOTAL=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$LINE"); FAILED=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$LINE")
ERRS=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$LINE"); SKIP=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$LINE")
if [ -z "$LINE" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((TOTAL - FAILED - SKIP)) passed, $((FAILED + ERRS)) failed"
[ "$RC" -eq 0 ] && [ "$FAILED" -eq 0 ] && [ "$ERRS" -eq 0 ]
