#!/usr/bin/env bash
# Builds every project and runs all tests under Mono (with a virtual display where there is none).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RennoTra.slnx -nologo -v q
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
display=()
[ -n "${DISPLAY:-}" ] || display=(xvfb-run -a)
# The tests run in a home of their own; a dialog left open would wait for input for ever: the run is cut off after 15 minutes.
HOME=$(mktemp -d) MONO_IOMAP=all timeout 900 "${display[@]}" mono "$runner" tests/bin/RennoTra.Tests.dll -parallel none
