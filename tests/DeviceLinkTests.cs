/*
 * Runs SharingFunction.GETorSET against a test device, first calling TestDevice.UseTcp, UseSerial
 * or UseSilent, and passes every connection setting held in GlobalClass. WriteThenRead writes six
 * bytes with code 10 at a hexadecimal start address, checks the device's holding register, reads
 * the bytes back with 03, and then reads a 32-byte version string from ff00. The failure test
 * expects false plus a status text in three cases: a silent device, a missing serial port and code
 * 06.
 */
using System.Text;
using BaseData;
using Xunit;

namespace RIDCMC.Tests
{
    /// <summary>
    /// SharingFunction.GETorSET：网口与串口的读写，以及设备不应答
    /// </summary>
    public class DeviceLinkTests
    {
        private static bool GetOrSet(string gh, string st, ref byte[] buff, ref string messageH)
        {
            return SharingFunction.GETorSET(GlobalClass.strIP, GlobalClass.iPort, GlobalClass.strPortName, GlobalClass.iBaudRate, GlobalClass.iDatabits, GlobalClass.strParity, GlobalClass.strStopbits, GlobalClass.iWritetimeout, GlobalClass.iReadtimeout, GlobalClass.strAddress, gh, st, ref buff, ref messageH);
        }

        private static void WriteThenRead(string st)
        {
            string messageH = "";
            byte[] buff = { 0x12, 0x34, 0xAB, 0xCD, 0x00, 0x07 };
            Assert.True(GetOrSet("10", st, ref buff, ref messageH), messageH);
            Assert.Equal("Write successful", messageH);
            // The bytes are sent high byte first, so AB CD forms the second register written; with
            // st "0200" the check looks at register 0x200 + 1 = 0x201.
            Assert.Equal(0xABCD, TestDevice.Slave.HoldingRegisters[System.Convert.ToInt32(st, 16) + 1]);

            byte[] back = new byte[6];
            Assert.True(GetOrSet("03", st, ref back, ref messageH), messageH);
            Assert.Equal(buff, back);

            byte[] version = new byte[32];
            Assert.True(GetOrSet("03", "ff00", ref version, ref messageH), messageH);
            Assert.Equal(TestDevice.strVersion, Encoding.Default.GetString(version).TrimEnd('\0'));
        }

        [Fact]
        public void GetOrSet_WritesAndReadsOverTcp()
        {
            TestDevice.UseTcp();
            WriteThenRead("0200");
        }

        [Fact]
        public void GetOrSet_WritesAndReadsOverSerialLine()
        {
            TestDevice.UseSerial();
            WriteThenRead("0300");
        }

        [Fact]
        public void GetOrSet_FailuresGiveFalseWithStatus()
        {
            string messageH = "";
            byte[] buff = new byte[4];
            TestDevice.UseSilent();
            Assert.False(GetOrSet("03", "0000", ref buff, ref messageH));
            Assert.StartsWith("Error in read event", messageH);

            TestDevice.UseSerial();
            // This is set after UseSerial, so the other serial settings stay as they are but the
            // port path names a device that does not exist.
            GlobalClass.strPortName = "/tmp/no-such-port";
            Assert.False(GetOrSet("03", "0000", ref buff, ref messageH));
            Assert.StartsWith("Error opening /tmp/no-such-port", messageH);

            TestDevice.UseTcp();
            Assert.False(GetOrSet("06", "0000", ref buff, ref messageH));
            Assert.Contains("06", messageH);
        }
    }
}
