#!/usr/bin/env bash
# Builds and starts the tray program. Off Windows it runs with the stand-ins in stubs/, in the
# folder $WTA_STUBS_DIR (default /tmp/wta-stubs), with one stand-in port, COM3, ready. With no
# desktop (DISPLAY unset) it starts Xvfb on :99 with a system tray (trayer) at the bottom right.
set -e
cd "$(dirname "$0")"
export WTA_STUBS_DIR=${WTA_STUBS_DIR:-/tmp/wta-stubs}
mkdir -p "$WTA_STUBS_DIR/ports"
[ -p "$WTA_STUBS_DIR/ports/COM3" ] || mkfifo "$WTA_STUBS_DIR/ports/COM3"
touch "$WTA_STUBS_DIR/windows.txt"
dotnet build -v q -nologo WebAdminReader/WebAdminReader.csproj
if [ -z "${DISPLAY:-}" ]; then
    export DISPLAY=:99
    Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 &
    sleep 1
    trayer --edge bottom --align right --widthtype request --height 24 >/dev/null 2>&1 &
    sleep 1
fi
exec mono WebAdminReader/bin/Debug/net48/WebAdminReader.exe
