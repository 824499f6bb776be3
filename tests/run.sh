#!/usr/bin/env bash
# 构建并运行全部测试（Mono + Xvfb）：bash tests/run.sh
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -O2 -o stubs/serial/libptyioctl.so stubs/serial/ptyioctl.c -ldl
dotnet build tests/RIDCMC.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# 窗体测试要一个 X 显示：Xvfb 就绪后把显示号写进 displayfile
displayfile=$(mktemp)
Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>"$displayfile" >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2>/dev/null; rm -f "$displayfile"' EXIT
while [ ! -s "$displayfile" ]; do sleep 0.1; done
DISPLAY=:$(head -1 "$displayfile") LD_PRELOAD="$PWD/stubs/serial/libptyioctl.so" \
  mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/RIDCMC.Tests.dll -noshadow -parallel none
