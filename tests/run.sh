#!/usr/bin/env bash
# 构建并运行全部测试（Mono + Xvfb）：bash tests/run.sh
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -O2 -o stubs/serial/libptyioctl.so stubs/serial/ptyioctl.c -ldl
dotnet build tests/RIDCMC.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a env LD_PRELOAD="$PWD/stubs/serial/libptyioctl.so" mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/bin/Debug/net48/RIDCMC.Tests.dll -noshadow -parallel none
