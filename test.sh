#!/usr/bin/env bash
# Builds the four parts, the example, the stand-ins and the tests, then runs the tests under Mono with an X display.
set -eu
cd "$(dirname "$0")"
dotnet build PhotoRecover.slnx
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Tests/bin/Debug/net48/Tests.dll -noshadow
