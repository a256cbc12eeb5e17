#!/usr/bin/env bash
# Starts CmTray under Mono on the stand-in of the ContentMgr control, with a copy of its sample:
# the server in $CMSTUB_WORK/server and the device unplugged. Plug it in with
#   cp -r "$CMSTUB_WORK/sample-device" "$CMSTUB_WORK/device"
# and unplug it with rm -rf "$CMSTUB_WORK/device". A CMSTUB_WORK that is kept keeps the device and
# the accounts from one start to the next; without a display the program runs under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
work="${CMSTUB_WORK:-$(mktemp -d)}"
mkdir -p "$work"
[ -d "$work/server" ] || cp -r stubs/ContentMgr/sample/server "$work/"
[ -d "$work/sample-device" ] || cp -r stubs/ContentMgr/sample/device "$work/sample-device"
echo "CMSTUB_WORK=$work; plug the device in with: cp -r $work/sample-device $work/device"
export CMSTUB_DEVICE="$work/device" CMSTUB_SERVER="$work/server" MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
    exec xvfb-run -a mono CmTray/bin/Debug/net48/CmTray.exe
fi
exec mono CmTray/bin/Debug/net48/CmTray.exe
