#!/usr/bin/env bash
# Builds the AMTIUSBDevice.dll stand-in with the machine's C compiler as bin/libAMTIUSBDevice.so,
# the name under which Mono finds DllImport("AMTIUSBDevice.dll"); the AMTI tests copy it beside
# their assemblies.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
${CC:-cc} -shared -fPIC -O2 -std=c99 -D_POSIX_C_SOURCE=199309L -o bin/libAMTIUSBDevice.so AMTIUSBDevice.c
