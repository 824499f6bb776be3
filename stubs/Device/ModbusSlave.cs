// 替身（stand-in）：RI-DCM-C 控制器的 Modbus 从站，只监听本机回环地址。
// Modbus TCP（MBAP 头）与 RTU over TCP（CRC16）；串口经 socat 把 pty 接到 RTU over TCP 端口。
// 功能码 01 02 03 04 05 06 15 16 20，数据表里的值是写入的值或启动时给的值；其他功能码回异常应答 01。
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RIDCMC.Device
{
    public class ModbusSlave
    {
        public bool[] Coils = new bool[65536];
        public bool[] DiscreteInputs = new bool[65536];
        public ushort[] HoldingRegisters = new ushort[65536];
        public ushort[] InputRegisters = new ushort[65536];
        /// <summary>
        /// 文件记录（FC20）：文件号 → 10000 个记录寄存器
        /// </summary>
        public Dictionary<int, ushort[]> Files = new Dictionary<int, ushort[]>();
        private List<TcpListener> lstListener = new List<TcpListener>();

        #region 启动/停止
        /// <summary>
        /// 在 127.0.0.1:iPort 监听（0 为任意空闲端口），返回实际端口
        /// </summary>
        public int Start(int iPort, bool blRtu)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
            listener.Start();
            lock (lstListener) lstListener.Add(listener);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client, blRtu)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            lock (lstListener)
            {
                foreach (TcpListener listener in lstListener) listener.Stop();
                lstListener.Clear();
            }
        }

        /// <summary>
        /// 把文字按 Encoding.Default 写入保持寄存器，不足补 0
        /// </summary>
        public void SetText(int iRegister, int iRegisters, string strText)
        {
            byte[] bText = new byte[iRegisters * 2];
            byte[] b = Encoding.Default.GetBytes(strText);
            Array.Copy(b, bText, Math.Min(b.Length, bText.Length));
            for (int i = 0; i < iRegisters; i++)
                HoldingRegisters[iRegister + i] = (ushort)((bText[2 * i] << 8) | bText[2 * i + 1]);
        }
        #endregion

        #region 连接
        private static void ReadFull(Stream stream, byte[] buff, int iOffset, int iCount)
        {
            while (iCount > 0)
            {
                int n = stream.Read(buff, iOffset, iCount);
                if (n <= 0) throw new EndOfStreamException();
                iOffset += n;
                iCount -= n;
            }
        }

        private void Serve(TcpClient client, bool blRtu)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        byte[] reply = blRtu ? ReadRtu(stream) : ReadTcp(stream);
                        if (reply != null)
                            stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// MBAP 头：事务号 2、协议 2、长度 2，随后单元号与 PDU
        /// </summary>
        private byte[] ReadTcp(Stream stream)
        {
            byte[] head = new byte[6];
            ReadFull(stream, head, 0, 6);
            int iLength = (head[4] << 8) | head[5];
            byte[] body = new byte[iLength];
            ReadFull(stream, body, 0, iLength);
            byte[] pdu = Process(body, 1, iLength - 1);
            byte[] reply = new byte[7 + pdu.Length];
            Array.Copy(head, reply, 4);
            reply[4] = (byte)((pdu.Length + 1) >> 8);
            reply[5] = (byte)(pdu.Length + 1);
            reply[6] = body[0];
            Array.Copy(pdu, 0, reply, 7, pdu.Length);
            return reply;
        }

        /// <summary>
        /// RTU 帧：地址、功能码、数据、CRC16（低字节在前）；长度由功能码决定，CRC 错不回应
        /// </summary>
        private byte[] ReadRtu(NetworkStream stream)
        {
            byte[] frame = new byte[300];
            ReadFull(stream, frame, 0, 2);
            int iHave = 2, iLength;
            switch (frame[1])
            {
                case 1: case 2: case 3: case 4: case 5: case 6:
                    iLength = 8;
                    break;
                case 15: case 16:
                    ReadFull(stream, frame, 2, 5);
                    iHave = 7;
                    iLength = 9 + frame[6];
                    break;
                case 20:
                    ReadFull(stream, frame, 2, 1);
                    iHave = 3;
                    iLength = 5 + frame[2];
                    break;
                default:
                    // 不认识的功能码：收下已到达的字节
                    Thread.Sleep(50);
                    iLength = iHave = 2 + (stream.DataAvailable ? stream.Read(frame, 2, frame.Length - 2) : 0);
                    break;
            }
            ReadFull(stream, frame, iHave, iLength - iHave);
            if (Crc(frame, iLength - 2) != (frame[iLength - 2] | (frame[iLength - 1] << 8)))
                return null;
            byte[] pdu = Process(frame, 1, iLength - 3);
            byte[] reply = new byte[pdu.Length + 3];
            reply[0] = frame[0];
            Array.Copy(pdu, 0, reply, 1, pdu.Length);
            ushort crc = Crc(reply, reply.Length - 2);
            reply[reply.Length - 2] = (byte)crc;
            reply[reply.Length - 1] = (byte)(crc >> 8);
            return reply;
        }

        public static ushort Crc(byte[] buff, int iCount)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < iCount; i++)
            {
                crc ^= buff[i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
        #endregion

        #region 功能码
        private static int Word(byte[] b, int i) { return (b[i] << 8) | b[i + 1]; }

        private static byte[] Error(int fc, int code) { return new byte[] { (byte)(fc | 0x80), (byte)code }; }

        /// <summary>
        /// 处理一个请求 PDU（功能码与数据），返回应答 PDU
        /// </summary>
        public byte[] Process(byte[] b, int p, int iCount)
        {
            int fc = b[p];
            lock (this)
            {
                try
                {
                    switch (fc)
                    {
                        case 1:
                        case 2:
                            {
                                bool[] table = fc == 1 ? Coils : DiscreteInputs;
                                int iStart = Word(b, p + 1), n = Word(b, p + 3);
                                if (n < 1 || n > 2000 || iStart + n > 65536) return Error(fc, 2);
                                byte[] r = new byte[2 + (n + 7) / 8];
                                r[0] = (byte)fc;
                                r[1] = (byte)((n + 7) / 8);
                                for (int i = 0; i < n; i++)
                                    if (table[iStart + i]) r[2 + i / 8] |= (byte)(1 << (i % 8));
                                return r;
                            }
                        case 3:
                        case 4:
                            {
                                ushort[] table = fc == 3 ? HoldingRegisters : InputRegisters;
                                int iStart = Word(b, p + 1), n = Word(b, p + 3);
                                if (n < 1 || n > 125 || iStart + n > 65536) return Error(fc, 2);
                                byte[] r = new byte[2 + 2 * n];
                                r[0] = (byte)fc;
                                r[1] = (byte)(2 * n);
                                for (int i = 0; i < n; i++)
                                {
                                    r[2 + 2 * i] = (byte)(table[iStart + i] >> 8);
                                    r[3 + 2 * i] = (byte)table[iStart + i];
                                }
                                return r;
                            }
                        case 5:
                            {
                                int v = Word(b, p + 3);
                                if (v != 0xFF00 && v != 0) return Error(fc, 3);
                                Coils[Word(b, p + 1)] = v == 0xFF00;
                                return Echo(b, p, 5);
                            }
                        case 6:
                            HoldingRegisters[Word(b, p + 1)] = (ushort)Word(b, p + 3);
                            return Echo(b, p, 5);
                        case 15:
                            {
                                int iStart = Word(b, p + 1), n = Word(b, p + 3);
                                if (n < 1 || iStart + n > 65536 || b[p + 5] != (n + 7) / 8) return Error(fc, 3);
                                for (int i = 0; i < n; i++)
                                    Coils[iStart + i] = (b[p + 6 + i / 8] & (1 << (i % 8))) != 0;
                                return Echo(b, p, 5);
                            }
                        case 16:
                            {
                                int iStart = Word(b, p + 1), n = Word(b, p + 3);
                                if (n < 1 || iStart + n > 65536 || b[p + 5] != 2 * n) return Error(fc, 3);
                                for (int i = 0; i < n; i++)
                                    HoldingRegisters[iStart + i] = (ushort)Word(b, p + 6 + 2 * i);
                                return Echo(b, p, 5);
                            }
                        case 20:
                            {
                                List<byte> r = new List<byte> { 20, 0 };
                                for (int q = p + 2; q + 7 <= p + 2 + b[p + 1]; q += 7)
                                {
                                    int iFile = Word(b, q + 1), iRecord = Word(b, q + 3), n = Word(b, q + 5);
                                    if (b[q] != 6 || iRecord + n > 10000) return Error(fc, 2);
                                    if (!Files.ContainsKey(iFile)) Files[iFile] = new ushort[10000];
                                    r.Add((byte)(1 + 2 * n));
                                    r.Add(6);
                                    for (int i = 0; i < n; i++)
                                    {
                                        r.Add((byte)(Files[iFile][iRecord + i] >> 8));
                                        r.Add((byte)Files[iFile][iRecord + i]);
                                    }
                                }
                                r[1] = (byte)(r.Count - 2);
                                return r.ToArray();
                            }
                        default:
                            return Error(fc, 1);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    return Error(fc, 3);
                }
            }
        }

        private static byte[] Echo(byte[] b, int p, int iCount)
        {
            byte[] r = new byte[iCount];
            Array.Copy(b, p, r, 0, iCount);
            return r;
        }
        #endregion

        #region 命令行
        /// <summary>
        /// RIDCMC.Device.exe [--tcp 502] [--rtu 5021] [--version 文字]
        /// </summary>
        public static void Main(string[] args)
        {
            ModbusSlave slave = new ModbusSlave();
            int iTcp = 502, iRtu = 5021;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--tcp") iTcp = int.Parse(args[i + 1]);
                else if (args[i] == "--rtu") iRtu = int.Parse(args[i + 1]);
                else if (args[i] == "--version") slave.SetText(0xFF00, 16, args[i + 1]);
            }
            Console.WriteLine("Modbus TCP on 127.0.0.1:" + slave.Start(iTcp, false) + ", RTU over TCP on 127.0.0.1:" + slave.Start(iRtu, true));
            Thread.Sleep(Timeout.Infinite);
        }
        #endregion
    }
}
