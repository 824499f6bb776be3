/*
 * Reads or writes device registers through one call: after checking the function code it uses the
 * shared Modbus TCP client when an IP is given, otherwise the shared RTU master, whose port is
 * opened and closed around each call. Either way the client's modbusStatus becomes messageH.
 */
using System;
using System.IO.Ports;

namespace BaseData
{
    public class SharingFunction
    {
        #region 读写设备
        /// <summary>
        /// 读写设备寄存器。gh 为功能码（"03" 读，"10" 写），st 为起始寄存器（十六进制），
        /// buff 为数据（buff.Length / 2 个寄存器），messageH 得到通讯结果文字。
        /// strIP 不为空走网口 Modbus TCP，为空走串口 Modbus RTU。
        /// </summary>
        public static bool GETorSET(string strIP, int iPort, string strPortName, int iBaudRate, int iDatabits, string strParity, string strStopbits, int iWritetimeout, int iReadtimeout, string strAddress, string gh, string st, ref byte[] buff, ref string messageH)
        {
            bool blResult = false;
            // buff is used before the try, so it must not be null; odd lengths drop the last byte
            // (7 bytes give 3 registers).
            int iRegisters = buff.Length / 2;
            try
            {
                if (gh != "03" && gh != "10")
                {
                    messageH = "Function code not supported: " + gh;
                    return false;
                }
                if (!string.IsNullOrEmpty(strIP))
                {
                    ModbusTCPIP mdbs = GlobalClass.mdbsTcpIP;
                    if (gh == "03")
                    {
                        blResult = mdbs.SendFc03(strIP, iPort, strAddress, st, iRegisters, ref buff);
                    }
                    else
                    {
                        // The TCP write takes registers as ushort, so each byte pair is combined
                        // high byte first; the RTU write below takes the bytes as they are.
                        ushort[] uvalues = new ushort[iRegisters];
                        for (int i = 0; i < iRegisters; i++)
                        {
                            uvalues[i] = BaseData.ByteToUInt16(buff, i * 2);
                        }
                        blResult = mdbs.SendFc16(strIP, iPort, strAddress, st, iRegisters, uvalues);
                    }
                    messageH = mdbs.modbusStatus;
                }
                else
                {
                    Modbus mdbs = GlobalClass.ModbusRtu;
                    // Names must match the enum members, e.g. "None" or "OnePointFive"; any other
                    // text throws, ending in the catch below.
                    Parity parity = (Parity)Enum.Parse(typeof(Parity), strParity);
                    StopBits stopBits = (StopBits)Enum.Parse(typeof(StopBits), strStopbits);
                    // If Open fails nothing is sent, blResult stays false and messageH gets the
                    // open error.
                    if (mdbs.Open(strPortName, iBaudRate, iDatabits, parity, stopBits, iWritetimeout, iReadtimeout))
                    {
                        if (gh == "03")
                            blResult = mdbs.SendFc03(strAddress, st, iRegisters, ref buff);
                        else
                            blResult = mdbs.SendFc16(strAddress, st, iRegisters, buff);
                        mdbs.Close();
                    }
                    messageH = mdbs.modbusStatus;
                }
            }
            catch (Exception ex)
            {
                messageH = ex.Message;
                BaseData.WriteLog(GlobalClass.blWriteLog, "SharingFunction:GETorSET():" + ex.ToString());
                return false;
            }
            return blResult;
        }
        #endregion
    }
}
