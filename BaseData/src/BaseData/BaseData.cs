/*
 * Static helpers shared by the program: an optional timestamped log line appended to Log.txt
 * beside the executable, string reversal, and big-endian byte-to-register conversion.
 */
using System;
using System.IO;

namespace BaseData
{
    /// <summary>
    /// 公共函数：日志、字符串倒置、字节转换
    /// </summary>
    public static class BaseData
    {
        #region 日志
        /// <summary>
        /// blWriteLog 为 true 时，在程序目录的 Log.txt 末尾写一行带日期的日志
        /// </summary>
        public static void WriteLog(bool blWriteLog, string strLog)
        {
            if (!blWriteLog)
                return;
            // Any write failure, such as a locked file or no permission, is swallowed so logging
            // never breaks the caller.
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strLog + Environment.NewLine);
            }
            catch
            {
            }
        }
        #endregion

        #region 转换
        /// <summary>
        /// 字符串倒置，"1100" 变为 "0011"：第一个线圈落在最低位
        /// </summary>
        public static string StringDaoZhi(string strValue)
        {
            char[] chValue = strValue.ToCharArray();
            Array.Reverse(chValue);
            return new string(chValue);
        }

        /// <summary>
        /// 两个字节转为一个寄存器，高字节在前
        /// </summary>
        public static ushort ByteToUInt16(byte[] bValue, int iIndex)
        {
            // Example: bytes 0x12, 0x34 at iIndex give 0x1234; iIndex + 1 must be inside the
            // array.
            return (ushort)((bValue[iIndex] << 8) | bValue[iIndex + 1]);
        }
        #endregion
    }
}
