#!/usr/bin/env bash
# 替身（stand-in）：串口线。socat 建一个 pty（默认 /tmp/ttyRIDCMC），另一端接到设备替身的
# RTU over TCP 端口（默认 5021）；并编译 libptyioctl.so，程序用 LD_PRELOAD 载入它才能打开 pty。
# 本脚本一直打开着 pty，串口关闭后 socat 也不会退出。
# 用法：bash stubs/serial/serial.sh [pty 路径] [RTU 端口]
set -e
here=$(cd "$(dirname "$0")" && pwd)
link=${1:-/tmp/ttyRIDCMC}
[ -f "$here/libptyioctl.so" ] || gcc -shared -fPIC -O2 -o "$here/libptyioctl.so" "$here/ptyioctl.c" -ldl
socat pty,link="$link",raw,echo=0 tcp:127.0.0.1:"${2:-5021}" &
pid=$!
trap 'kill $pid 2>/dev/null' EXIT
trap 'exit 0' TERM INT
while [ ! -e "$link" ]; do sleep 0.1; done
exec 3<>"$link"
echo "serial line: $link <-> RTU over TCP 127.0.0.1:${2:-5021}"
wait $pid
