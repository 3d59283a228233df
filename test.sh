#!/usr/bin/env bash
# Builds every project and runs all tests under Mono, on a virtual display of their own (with no
# window manager, so no window is activated and no first-activation dialog waits for input).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RennoTra.slnx -nologo -v q
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
# The tests run in a home of their own; a dialog left open would wait for input for ever: the run is cut off after 15 minutes.
HOME=$(mktemp -d) MONO_IOMAP=all timeout 900 xvfb-run -a mono "$runner" tests/bin/RennoTra.Tests.dll -parallel none
