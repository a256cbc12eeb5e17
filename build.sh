#!/usr/bin/env bash
# Builds ContentMgrLib, CmTray and the tests; CmTray.exe and ContentMgrLib.dll end up side by side
# in 001_CmTray/bin/Debug/net48.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build CmTray.sln -nologo -v q
