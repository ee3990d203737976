#!/bin/bash
# Installs what QuietPrint needs on Debian with Mono and CUPS, and starts cupsd. Run as root; safe to run again.
set -e
packages="mono-runtime libmono-system-drawing4.0-cil libmono-microsoft-csharp4.0-cil libmono-system-data4.0-cil
  libmono-system-runtime-serialization4.0-cil libmono-system-xml-linq4.0-cil libgdiplus cups cups-client libcups2-dev gcc"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y $packages; }
here=$(cd "$(dirname "$0")" && pwd)
install -m 700 "$here/quietprint" /usr/lib/cups/backend/quietprint
gcc -shared -fPIC -o /usr/local/lib/libpdfprintsdk.dll.so "$here/pdfprintsdk.c"
gcc -shared -fPIC -o /usr/local/lib/libwinspool.drv.so "$here/winspool.c" -lcups
ldconfig
# Acrobat Reader's path, where GetAcrobatPath reads it in Mono's registry
key="/etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/app paths/acrord32.exe"
mkdir -p "$key"
echo "<values><value name=\"\" type=\"string\">$here/Acrobat/AcroRd32.exe</value></values>" > "$key/values.xml"
running() { lpstat -r | grep -q "is running"; }
running || cupsd
until running; do sleep 0.2; done
lpadmin -p Spool -E -v quietprint:/var/spool/quietprint
