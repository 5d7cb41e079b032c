#!/usr/bin/env bash
# Builds the program and the tests, then runs the tests under Mono with a virtual display.
# Each run gets a fresh home, registry and working directory (C:\... paths land there).
set -euo pipefail
cd "$(dirname "$0")"
repo=$(pwd)
dotnet build tests/Norreren.Tests -v q -nologo
runner=$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
cd "$work"
HOME=$work MONO_REGISTRY_PATH=$work/registry xvfb-run -a mono "$runner" "$repo/tests/Norreren.Tests/bin/Debug/net48/Norreren.Tests.dll" -noshadow
