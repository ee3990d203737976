#!/bin/bash
# Installs what QuietPrint needs on Debian with Mono and CUPS, and starts cupsd. Run as root; safe to run again.
set -e
packages="mono-runtime libmono-system-drawing4.0-cil libmono-microsoft-csharp4.0-cil libmono-system-data4.0-cil
  libmono-system-runtime-serialization4.0-cil libmono-system-xml-linq4.0-cil libgdiplus cups cups-client"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y $packages; }
running() { lpstat -r | grep -q "is running"; }
running || cupsd
until running; do sleep 0.2; done
