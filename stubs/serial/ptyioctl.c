/*
 * 替身（stand-in）：串口线的一部分。Mono 的 SerialPort.Open 用 TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
 * 设置 RTS/DTR，pty 不支持这些 ioctl（"Inappropriate ioctl for device"）。
 * 用 LD_PRELOAD 载入后，这几个请求在 pty 上失败时当作成功（调制解调器线全为 0），
 * 其他 ioctl 原样交给 libc。
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <sys/ioctl.h>
#include <stdarg.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, request, arg);
    if (r == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return r;
}
