#!/usr/bin/env bash
# Builds everything and starts the manager from its own folder (under Xvfb where there is no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RennoTra.slnx -nologo -v q
cd bin
display=()
[ -n "${DISPLAY:-}" ] || display=(xvfb-run -a)
MONO_IOMAP=all exec "${display[@]}" mono RennoTra.exe
