#!/usr/bin/env bash
# Builds the mod, the stand-ins and the tests, then runs the tests with xunit's console runner under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/MG_Liquidator.Tests/MG_Liquidator.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
out=tests/MG_Liquidator.Tests/bin/Debug/net48
log=$(mktemp)
set +e
(cd "$out" && MONO_IOMAP=all mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" MG_Liquidator.Tests.dll -noshadow -parallel none) | tee "$log"
code=${PIPESTATUS[0]}
set -e
line=$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
echo "$((total - failed)) passed, $((failed + errors)) failed"
exit "$code"
