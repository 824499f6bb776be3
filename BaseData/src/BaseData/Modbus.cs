/*
 * Serial Modbus RTU master that reads holding registers (function 3) and writes multiple registers
 * (function 16) over one SerialPort. Callers Open, send, then Close; each send builds its request
 * with ModbusTcpClient.BuildMessage and passes it to Request, which runs Exchange and checks the
 * reply with ModbusTcpClient.CheckResponse and the echoed function code. Public methods report
 * failure by returning false with the reason in modbusStatus.
 */
using System;
using System.IO.Ports;

namespace BaseData
{
    /// <summary>
    /// 串口 Modbus RTU 主站：地址、功能码、数据、CRC16，帧格式与 ModbusTcpClient 相同。
    /// 每次调用的结果文字放在 modbusStatus。
    /// </summary>
    public class Modbus
    {
        /// <summary>
        /// Set by every send and by Open; Close changes it only on failure, so after Open, send and
        /// Close it holds the send result.
        /// </summary>
        public string modbusStatus;
        private SerialPort sp = new SerialPort();

        #region open/close
        public bool Open(string portName, int baudRate, int databits, Parity parity, StopBits stopBits, int iWritetimeout, int iReadtimeout)
        {
            try
            {
                // SerialPort refuses a PortName change while open, so an open port is closed
                // before the settings are applied.
                if (sp.IsOpen)
                    sp.Close();
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.DataBits = databits;
                sp.Parity = parity;
                sp.StopBits = stopBits;
                sp.WriteTimeout = iWritetimeout;
                sp.ReadTimeout = iReadtimeout;
                sp.Open();
                modbusStatus = portName + " opened successfully";
                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = "Error opening " + portName + ": " + ex.Message;
                return false;
            }
        }

        public bool Close()
        {
            try
            {
                sp.Close();
                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = "Error closing " + sp.PortName + ": " + ex.Message;
                return false;
            }
        }
        #endregion

        #region 收发
        /// <summary>
        /// 发送请求，读满 response 或读到 5 字节的异常应答为止；超时抛出异常
        /// </summary>
        private int Exchange(byte[] message, byte[] response)
        {
            // Drops stale bytes from an earlier exchange so they are not taken as this reply.
            sp.DiscardInBuffer();
            sp.Write(message, 0, message.Length);
            int iCount = 0;
            while (iCount < response.Length)
            {
                iCount += sp.Read(response, iCount, response.Length - iCount);
                // A 5-byte exception reply (address, function | 0x80, code, CRC) ends the read
                // early instead of waiting for the read timeout.
                if (iCount >= 5 && (response[1] & 0x80) != 0)
                    break;
            }
            return iCount;
        }

        /// <summary>
        /// 收发一帧并检查 CRC 与功能码，失败时 modbusStatus 说明原因
        /// </summary>
        private bool Request(byte[] message, byte[] response, string strEvent)
        {
            int iCount = 0;
            try
            {
                iCount = Exchange(message, response);
            }
            catch (Exception ex)
            {
                modbusStatus = "Error in " + strEvent + " event: " + ex.Message;
                return false;
            }
            // Only received bytes are checked, so a short exception reply is validated at its own
            // length.
            byte[] frame = new byte[iCount];
            Array.Copy(response, frame, iCount);
            if (!new ModbusTcpClient().CheckResponse(frame))
            {
                modbusStatus = "CRC error";
                return false;
            }
            // Checked after the CRC: an exception reply such as 0x83 0x02 for a read becomes
            // "Error Code: 83 02".
            if (response[1] != message[1])
            {
                modbusStatus = "Error Code: " + response[1].ToString("X2") + " " + response[2].ToString("X2");
                return false;
            }
            return true;
        }
        #endregion

        #region function 03 read Holding Register
        public bool SendFc03(string strDeviceAddress, string strStart, int iregisters, ref byte[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress);
                // Start is hex; Convert.ToInt16 with base 16 takes two's complement, so "ff00"
                // gives -256, which the cast turns back into 0xFF00.
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                byte[] message = new byte[8];
                // Address, function, byte count, 2 bytes per register, CRC: 16 registers give 37
                // bytes.
                byte[] response = new byte[5 + 2 * registers];
                ModbusTcpClient.BuildMessage(address, 3, start, registers, ref message);

                if (!Request(message, response, "read"))
                    return false;
                // values needs at least 2 * registers bytes, else Array.Copy throws into the catch
                // below.
                Array.Copy(response, 3, values, 0, 2 * registers);
                modbusStatus = "Read successful";
                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        #endregion

        #region function 16 Write Multiple Registers
        /// <summary>
        /// 写多个寄存器，values 每两个字节一个寄存器，高字节在前
        /// </summary>
        public bool SendFc16(string strDeviceAddress, string strStart, int iregisters, byte[] values)
        {
            try
            {
                byte address = Convert.ToByte(strDeviceAddress);
                ushort start = (ushort)Convert.ToInt16(strStart, 16);//16进制转换
                ushort registers = (ushort)iregisters;
                // Address, function, start, quantity, byte count, data, CRC: 2 registers give 13
                // bytes with 4 at offset 6; the 8-byte reply echoes start and quantity.
                byte[] message = new byte[9 + 2 * registers];
                byte[] response = new byte[8];
                message[6] = (byte)(registers * 2);
                Array.Copy(values, 0, message, 7, 2 * registers);
                ModbusTcpClient.BuildMessage(address, 16, start, registers, ref message);

                if (!Request(message, response, "write"))
                    return false;
                modbusStatus = "Write successful";
                return true;
            }
            catch (Exception ex)
            {
                modbusStatus = ex.Message;
                return false;
            }
        }
        #endregion
    }
}
