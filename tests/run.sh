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

# landed QUEUE: waits up to 10 s for a job on QUEUE and takes it out as $tmp/job, with its title and options in $tmp/job.info
landed() {
    local info
    for i in {1..50}; do
        for info in "$tmp/$1"/*.info; do
            [ -e "$info" ] && mv "${info%.info}" "$tmp/job" && mv "$info" "$tmp/job.info" && return
        done
        sleep 0.2
    done
    rm -f "$tmp/job" "$tmp/job.info"
    return 1
}
# same QUEUE FILE: QuietPrint answered success, and FILE's bytes landed unchanged on QUEUE
same() { [ "$out" = '{"data":"","success":true}' ] && landed $1 && cmp -s "$tmp/job" "$2"; }
# oriented N: a job landed on QPTestA with orientation-requested=N
oriented() { landed QPTestA && grep -qw "orientation-requested=$1" "$tmp/job.info"; }

unset PRINT_METHOD PRINT_ORIENTATION
tmp=$(mktemp -d)
for q in QPTestA QPTestB; do lpadmin -p $q -E -v quietprint:$tmp/$q; done
trap 'lpadmin -x QPTestA; lpadmin -x QPTestB; rm -rf "$tmp"' EXIT
printf '^XA^FO50,50^FDQuietPrint^FS^XZ\n' > "$tmp/label.zpl"
printf '%%PDF-1.4\n%%%%EOF\n' > "$tmp/doc.pdf"
printf 'a\tb\n1\t2\n' > "$tmp/book.xlsx"
printf 'note\n' > "$tmp/note.txt"

qp version
check "version" test "$out|$rc" = '{"data":"1.3","success":true}|0'

qp list
check "list shows the CUPS queues" matches "$out|$rc" '{"data":\[*\],"success":true}|0' '*"QPTestA"*' '*"QPTestB"*'

usage='{"data":"Empty parameter: QuetePrint print <file> <printer> or QuetePrint list or QuetePrint version","success":false}'
qp print label.zpl
check "print without a printer" test "$out|$rc" = "$usage|1"
qp
check "no argument" test "$out|$rc" = "$usage|1"

qp print "$tmp/label.zpl" QPTestA
check ".zpl prints raw" same QPTestA "$tmp/label.zpl"
check "the .zpl job is titled by its file name" grep -qx title=label.zpl "$tmp/job.info"
lpoptions -d QPTestB >/dev/null
qp print "$tmp/label.zpl" ""
check "an empty printer name prints on the default queue" same QPTestB "$tmp/label.zpl"
qp print "$tmp/missing.zpl" QPTestA
check "a missing file" matches "$out|$rc" '{"data":*,"success":false}|1'

PRINT_METHOD=raw qp print "$tmp/doc.pdf" QPTestA
check ".pdf with PRINT_METHOD=raw" same QPTestA "$tmp/doc.pdf"
cd stubs
PRINT_METHOD=sumatrapdf qp print "$tmp/doc.pdf" QPTestA
cd ..
check ".pdf with PRINT_METHOD=sumatrapdf" same QPTestA "$tmp/doc.pdf"
PRINT_METHOD=acrobat qp print "$tmp/doc.pdf" QPTestA
check ".pdf with PRINT_METHOD=acrobat" same QPTestA "$tmp/doc.pdf"
qp print "$tmp/doc.pdf" QPTestA
check ".pdf through VeryPDF, refused without a key" test "$out|$rc" = '{"data":"VeryPDF打印出现错误， 请联系管理员检查套件是否正确安装。","success":false}|1'

PRINT_ORIENTATION=landscape qp print "$tmp/book.xlsx" QPTestA
check "a workbook with PRINT_ORIENTATION=landscape prints landscape" oriented 4
qp print "$tmp/book.xlsx" QPTestA
check "a workbook prints portrait by default" oriented 3

qp print "$tmp/note.txt" QPTestA
check "other files make the printer the default" test "$(lpstat -d)" = "system default destination: QPTestA"

echo "$passed passed, $failed failed"
[ $failed = 0 ]
