/*
 * Exercises the two BaseData Modbus clients against the test device's ports. ModbusTCPIP is used
 * both with one kept connection opened by Open and with per-call overloads that take the address
 * and port each time. ModbusTcpClient is used for RTU frames with CRC over TCP and for calibration
 * frames. Each call returns true or false and leaves its text in modbusStatus, which the
 * assertions print on failure. Values are planted directly in TestDevice.Slave and then read back,
 * or written through a client and then checked in Slave.
 */
using System.Net;
using System.Net.Sockets;
using BaseData;
using Xunit;

namespace RIDCMC.Tests
{
    /// <summary>
    /// BaseData 的两个客户端对设备替身：ModbusTCPIP（MBAP）与 ModbusTcpClient（RTU over TCP）
    /// </summary>
    public class ModbusClientTests
    {
        private static readonly string strIP = "127.0.0.1";

        [Fact]
        public void ModbusTCPIP_KeptConnection_CoilsRegistersAndFileRecords()
        {
            ModbusTCPIP mdbs = new ModbusTCPIP();
            Assert.True(mdbs.Open(strIP, TestDevice.iTcpPort), mdbs.modbusStatus);

            // 线圈：FC15 写（第一个字符是第一个线圈），FC05 改一个，FC01 读回（每个元素一个数据字节）
            Assert.True(mdbs.SendFc15("1", "0010", 10, "1100000011"), mdbs.modbusStatus);
            Assert.True(mdbs.SendFc05("1", "0012", true), mdbs.modbusStatus);
            ushort[] coils = new ushort[2];
            Assert.True(mdbs.SendFc01("1", "0010", 10, ref coils), mdbs.modbusStatus);
            // Coils 0x10 to 0x19 are 1,1,1,0,0,0,0,0,1,1 after FC05 sets 0x12. Packed with the
            // lowest bit first, coils 0x10 to 0x17 give 0x07, and 0x18 to 0x19 give 0x03.
            Assert.Equal(new ushort[] { 0x07, 0x03 }, coils);

            // 离散输入与输入寄存器：设备启动时给的值
            TestDevice.Slave.DiscreteInputs[0x20] = true;
            TestDevice.Slave.InputRegisters[0x30] = 0x8001;
            ushort[] inputs = new ushort[2];
            Assert.True(mdbs.SendFc02("1", "0020", 2, ref inputs), mdbs.modbusStatus);
            // Input 0x20 was set to true and 0x21 is still false, so the two inputs read as 1 and
            // 0.
            Assert.Equal(new ushort[] { 1, 0 }, inputs);
            short[] sInput = new short[1];
            Assert.True(mdbs.SendFc04("1", "0030", 1, ref sInput), mdbs.modbusStatus);
            // 0x8001 has its top bit set, so FC04's short result is negative and is compared
            // unchecked.
            Assert.Equal(unchecked((short)0x8001), sInput[0]);

            // 保持寄存器：FC16 字节写入（高字节在前），FC06 改一个，FC03 读回
            Assert.True(mdbs.SendFc16("1", "0040", 2, new byte[] { 0x01, 0x02, 0x03, 0x04 }), mdbs.modbusStatus);
            Assert.True(mdbs.SendFc06("1", "0041", (ushort)0xBEEF), mdbs.modbusStatus);
            byte[] regs = new byte[4];
            Assert.True(mdbs.SendFc03("1", "0040", 2, ref regs), mdbs.modbusStatus);
            // FC06 replaces the second register, so 03 04 from FC16 becomes BE EF.
            Assert.Equal(new byte[] { 0x01, 0x02, 0xBE, 0xEF }, regs);

            // 文件记录：两个子请求首尾相接
            TestDevice.Slave.Files[1] = new ushort[10000];
            TestDevice.Slave.Files[1][5] = 0x1122;
            TestDevice.Slave.Files[1][6] = 0x3344;
            ushort[] records = new ushort[3];
            Assert.True(mdbs.SendFc20("1", new int[,] { { 1, 5, 1 }, { 1, 5, 2 } }, ref records), mdbs.modbusStatus);
            // The first sub-request reads one record from file 1 at record 5 and gives 0x1122; the
            // second reads two records from the same place and gives 0x1122 and 0x3344. Appended
            // in order, they fill the three slots.
            Assert.Equal(new ushort[] { 0x1122, 0x1122, 0x3344 }, records);

            Assert.True(mdbs.TestConnection(1), mdbs.modbusStatus);
            string strSend = "01 03 00 40 00 01", strResponse = "";
            Assert.True(mdbs.SendCustomData(ref strSend, ref strResponse), mdbs.modbusStatus);
            // Register 0x40 still holds 01 02 from FC16, so the reply is unit 01, function 03,
            // byte count 02, then the two data bytes.
            Assert.Equal("01 03 02 01 02", strResponse);
            Assert.True(mdbs.Close());
        }

        [Fact]
        public void ModbusTCPIP_PerCall_ReadWriteAndExceptionReply()
        {
            ModbusTCPIP mdbs = new ModbusTCPIP();
            int iPort = TestDevice.iTcpPort;
            Assert.True(mdbs.SendFc16(strIP, iPort, "1", "0050", 2, new ushort[] { 7, 65535 }), mdbs.modbusStatus);
            ushort[] regs = new ushort[2];
            Assert.True(mdbs.SendFc03(strIP, iPort, "1", "0050", 2, ref regs), mdbs.modbusStatus);
            Assert.Equal(new ushort[] { 7, 65535 }, regs);
            Assert.True(mdbs.SendFc15(strIP, iPort, "1", "0060", 3, "101"), mdbs.modbusStatus);
            ushort[] coils = new ushort[1];
            Assert.True(mdbs.SendFc01(strIP, iPort, "1", "0060", 3, ref coils), mdbs.modbusStatus);
            Assert.Equal(new ushort[] { 0x05 }, coils);
            Assert.True(mdbs.TestConnection(strIP, iPort, 1), mdbs.modbusStatus);

            // 126 个寄存器超出一次读取的上限：设备回异常应答 83 02
            Assert.False(mdbs.SendFc03(strIP, iPort, "1", "0000", 126, ref regs));
            Assert.Equal("Error Code: 01 83", mdbs.modbusStatus);

            // 连上但设备不回答：超时后这次的连接要关掉，不留在 ClientSocket 里
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            int iSilentPort = ((IPEndPoint)silent.LocalEndpoint).Port;
            Assert.False(mdbs.SendFc03(strIP, iSilentPort, "1", "0000", 1, ref regs));
            Assert.Null(mdbs.ClientSocket);
            Assert.False(mdbs.SendFc06(strIP, iSilentPort, "1", "0000", (short)1));
            Assert.Null(mdbs.ClientSocket);
            Assert.False(mdbs.TestConnection(strIP, iSilentPort, 1));
            Assert.Null(mdbs.ClientSocket);
            silent.Stop();
        }

        [Fact]
        public void ModbusTcpClient_RtuFramesWithCrc()
        {
            ModbusTcpClient rtu = new ModbusTcpClient();
            Assert.True(rtu.Open(strIP, TestDevice.iRtuPort), rtu.modbusStatus);
            Assert.True(rtu.SendFc16("1", "0070", 2, new byte[] { 0xCA, 0xFE, 0x00, 0x2A }), rtu.modbusStatus);
            byte[] regs = new byte[4];
            Assert.True(rtu.SendFc03("1", "0070", 2, ref regs), rtu.modbusStatus);
            Assert.Equal(new byte[] { 0xCA, 0xFE, 0x00, 0x2A }, regs);
            // FC04 读输入寄存器，不是保持寄存器
            TestDevice.Slave.InputRegisters[0x70] = 0x0102;
            short[] input = new short[1];
            Assert.True(rtu.SendFc04("1", "0070", 1, ref input), rtu.modbusStatus);
            // Holding register 0x70 holds CA FE while input register 0x70 holds 0x0102, so getting
            // 0x0102 shows that FC04 read the input register.
            Assert.Equal(0x0102, input[0]);

            // 自定义帧：CRC 由客户端加上，应答经 CRC 校验
            string strSend = "01 06 00 71 12 34", strResponse = "";
            Assert.True(rtu.SendCustomData(ref strSend, ref strResponse), rtu.modbusStatus);
            Assert.Equal(0x1234, TestDevice.Slave.HoldingRegisters[0x71]);
            // An FC06 reply echoes the request, so it begins with the same six bytes; anything
            // after them is left unchecked.
            Assert.StartsWith("01 06 00 71 12 34", strResponse);
            Assert.True(rtu.Close());

            // 校准帧走 MBAP 头：回应只含收到的字节（读一个寄存器：6 + 5 字节）
            ModbusTcpClient calibration = new ModbusTcpClient();
            Assert.True(calibration.Open(strIP, TestDevice.iTcpPort), calibration.modbusStatus);
            byte[] bResponse;
            Assert.True(calibration.SendCalibration(new byte[] { 1, 3, 0, 0x70, 0, 1, 0, 0 }, out bResponse), calibration.modbusStatus);
            // The first six bytes are the MBAP header with length 5 (unit, function, byte count
            // and two data bytes). The data CA FE is what the RTU client wrote to 0x70 earlier,
            // which the test expects the TCP port to see as well.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 5, 1, 3, 2, 0xCA, 0xFE }, bResponse);
            Assert.True(calibration.Close());
        }
    }
}
