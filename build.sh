#!/usr/bin/env bash
# Builds ContentMgrLib, CmTray, the stand-ins in stubs/ and the tests. CmTray.exe, ContentMgrLib.dll,
# ContentMgrStub.dll and libkernel32.so end up side by side in CmTray/bin/Debug/net48.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build CmTray.sln -nologo -v q
for dir in CmTray/bin/Debug/net48 tests/CmTray.Tests/bin/Debug/net48; do
    gcc -O2 -Wall -shared -fPIC -o "$dir/libkernel32.so" stubs/kernel32/kernel32.c
done
