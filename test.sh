#!/bin/bash
# Builds, starts a fresh site on another loopback port (TEST_PORT, 8081 unless set), runs the tests
# against it and in process, stops what it started and ends with "N passed, N failed".
ROOT=$(cd "$(dirname "$0")" && pwd)
TEST_PORT=${TEST_PORT:-8081}
"$ROOT/site.sh" "$TEST_PORT" > "${TMPDIR:-/tmp}/welririx-billing-test-site.log" 2>&1 &
SITE_PID=$!
trap 'kill $SITE_PID 2>/dev/null; wait $SITE_PID 2>/dev/null' EXIT
for i in $(seq 1 180); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$TEST_PORT/Default.aspx")" = 200 ] && break
  sleep 1
done
PACKAGES=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
cd "$ROOT/tests/bin/Debug"
WELRIRIX_SITE="http://127.0.0.1:$TEST_PORT" WELRIRIX_SITE_DATA="${TMPDIR:-/tmp}/welririx-billing-site-$TEST_PORT/App_Data/Welririx.xml" mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  Welririx.Billing.Tests.dll -noshadow -xml results.xml | tee console.log
TOTAL=$(grep -o 'total="[0-9]*"' results.xml | head -1 | grep -o '[0-9]*')
FAILED=$(grep -o 'failed="[0-9]*"' results.xml | head -1 | grep -o '[0-9]*')
ERRORS=$(grep -o 'errors="[0-9]*"' results.xml | head -1 | grep -o '[0-9]*')
echo "$(( ${TOTAL:-0} - ${FAILED:-0} )) passed, $(( ${FAILED:-0} + ${ERRORS:-0} )) failed"
[ "${FAILED:-1}" = 0 ] && [ "${ERRORS:-1}" = 0 ] && [ "${TOTAL:-0}" -gt 0 ]
