#!/usr/bin/env bash
# Builds the program and the tests, then runs the tests under Mono (with a virtual display and the stand-in server).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Norreren.Tests -v q -nologo
exec xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/Norreren.Tests/bin/Debug/net48/Norreren.Tests.dll -noshadow
