#!/bin/bash
# QuietPrint's tests: sets up and builds, then runs the built exe as a caller does and reads its line of JSON.
cd "$(dirname "$0")/.." || exit 1
bash stubs/setup.sh >/dev/null || exit 1
dotnet build src/trunk/PrintClient/QuietPrint/QuietPrint.csproj -nologo -v q || exit 1
exe=$PWD/src/trunk/PrintClient/QuietPrint/bin/Debug/net48/QuietPrint.exe
passed=0 failed=0

# qp ARGS...: runs QuietPrint; its standard error in $out, its exit code in $rc
qp() { out=$(mono "$exe" "$@" 2>&1 >/dev/null); rc=$?; }
# check NAME COMMAND...: counts one test, passed when COMMAND succeeds
check() {
    local name=$1; shift
    if "$@"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $name: $out (exit $rc)"; fi
}
# matches TEXT PATTERN...: TEXT matches each shell pattern
matches() {
    local text=$1 pattern; shift
    for pattern; do [[ $text == $pattern ]] || return 1; done
}

for q in QPTestA QPTestB; do lpadmin -p $q -E -v file:///dev/null; done
trap 'lpadmin -x QPTestA; lpadmin -x QPTestB' EXIT

qp version
check "version" test "$out|$rc" = '{"data":"1.3","success":true}|0'

qp list
check "list shows the CUPS queues" matches "$out|$rc" '{"data":\[*\],"success":true}|0' '*"QPTestA"*' '*"QPTestB"*'

usage='{"data":"Empty parameter: QuetePrint print <file> <printer> or QuetePrint list or QuetePrint version","success":false}'
qp print label.zpl
check "print without a printer" test "$out|$rc" = "$usage|1"
qp
check "no argument" test "$out|$rc" = "$usage|1"

echo "$passed passed, $failed failed"
[ $failed = 0 ]
