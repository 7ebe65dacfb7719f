#!/usr/bin/env bash
# Builds the solution and runs the tests under Xvfb; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build RallaTro.slnx -nologo -v q || exit 1
export MONO_IOMAP=all
cd tests/bin/Debug/net48
home=$(mktemp -d)
HOME=$home timeout 1200 xvfb-run -a -s "-screen 0 1280x1024x24" \
  mono ./xunit.console.exe Tests.dll -noappdomain -noshadow 2>&1 | tee /tmp/xunit.out
rc=${PIPESTATUS[0]}
line=$(grep -E "=== TEST EXECUTION SUMMARY|Total: [0-9]+" /tmp/xunit.out | tail -1)
total=$(echo "$line" | sed -n 's/.*Total: \([0-9]*\).*/\1/p'); failed=$(echo "$line" | sed -n 's/.*Failed: \([0-9]*\).*/\1/p')
errors=$(echo "$line" | sed -n 's/.*Errors: \([0-9]*\).*/\1/p'); skipped=$(echo "$line" | sed -n 's/.*Skipped: \([0-9]*\).*/\1/p')
total=${total:-0}; failed=$(( ${failed:-0} + ${errors:-0} )); skipped=${skipped:-0}
echo "$(( total - failed - skipped )) passed, $failed failed"
[ "$total" -gt 0 ] && [ "$failed" -eq 0 ] && [ "$rc" -eq 0 ]
