/*
 * Drives the connection, setup and help windows through FrmMain's menu and private controls,
 * against the in-process test device. Each test opens its own main window. Starting it reloads
 * Config.ini into GlobalClass, so link settings are applied after StartMain, typed into the page,
 * or kept in a local beforehand. Results are read back from controls, GlobalClass flags, the text
 * of shown message boxes or the device registers.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BaseData;
using FarPoint.Win.Spread;
using Xunit;

namespace RIDCMC.Tests
{
    /// <summary>
    /// 连接页、设置页、帮助窗口，按 FrmMain 打开它们的方式
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Clicking the menu item makes FrmMain create the page into a private field; Pump lets
        /// that handler's work finish before the field is read.
        /// </summary>
        private static T OpenPage<T>(FrmMain frm, string strMenu, string strField) where T : Form
        {
            Ui.Field<ToolStripMenuItem>(frm, strMenu).PerformClick();
            Ui.Pump();
            return Ui.Field<T>(frm, strField);
        }

        #region 连接页
        [Fact]
        public void Connection_ConnectShowsVersionAndLampFollowsState()
        {
            FrmMain frm = Ui.StartMain();
            FrmSerial page = OpenPage<FrmSerial>(frm, "TSMI_Serial", "frmsp");
            Ui.Field<TextBox>(page, "txt_IP").Text = "127.0.0.1";
            Ui.Field<TextBox>(page, "txt_Port").Text = TestDevice.iTcpPort.ToString();
            // Connecting copies the typed port into GlobalClass.iPort, which is checked below.
            Ui.Field<Button>(page, "btn_Connect").PerformClick();
            Assert.Equal(TestDevice.strVersion, Ui.Field<TextBox>(page, "txt_Version").Text);
            Assert.True(GlobalClass.clsbool.Value);
            Assert.Equal(TestDevice.iTcpPort, GlobalClass.iPort);
            Assert.Equal(System.Drawing.Color.Lime, Ui.Field<Label>(page, "lbl_State").BackColor);

            // 切换页面时 FrmMain 清除连接状态，灯随之熄灭
            OpenPage<FrmSetup>(frm, "TSMI_Setup", "frmset");
            Assert.Equal(System.Drawing.Color.Gray, Ui.Field<Label>(page, "lbl_State").BackColor);
            frm.Close();
        }

        [Fact]
        public void Connection_SilentDeviceShowsFailureAndStaysOff()
        {
            TestDevice.UseSilent();
            // UseSilent stores a closed port in GlobalClass; it is kept in a local before
            // StartMain, whose config load replaces iPort.
            int iPort = GlobalClass.iPort;
            FrmMain frm = Ui.StartMain();
            FrmSerial page = OpenPage<FrmSerial>(frm, "TSMI_Serial", "frmsp");
            Ui.Field<TextBox>(page, "txt_IP").Text = "127.0.0.1";
            Ui.Field<TextBox>(page, "txt_Port").Text = iPort.ToString();
            Ui.Field<Button>(page, "btn_Connect").PerformClick();
            // The refused link leaves an error text in the version box and both the value and led
            // flags false.
            Assert.StartsWith("Error in read event", Ui.Field<TextBox>(page, "txt_Version").Text);
            Assert.False(GlobalClass.clsbool.Value);
            Assert.False(GlobalClass.clsbool.led);
            frm.Close();
        }
        #endregion

        #region 设置页
        private static FrmSetup OpenSetup(FrmMain frm)
        {
            return OpenPage<FrmSetup>(frm, "TSMI_Setup", "frmset");
        }

        private static SheetView Sheet(FrmSetup page, string strName)
        {
            return Ui.Field<SheetView>(page, strName);
        }

        /// <summary>
        /// Pumps so the tab change is handled before the next button click.
        /// </summary>
        private static void SelectTab(FrmSetup page, int iTab)
        {
            Ui.Field<TabControl>(page, "tabControl1").SelectedIndex = iTab;
            Ui.Pump();
        }

        /// <summary>
        /// Returns the text of each message box shown during the click; each is closed
        /// automatically so the modal call can return.
        /// </summary>
        private static List<string> Click(FrmSetup page, string strButton)
        {
            return Ui.Dialogs(() => Ui.Field<Button>(page, strButton).PerformClick());
        }

        [Fact]
        public void Setup_DownloadThenUploadIntoNewPageGivesValuesBack()
        {
            FrmMain frm = Ui.StartMain();
            // Called after StartMain so the loaded config does not replace the test device
            // address.
            TestDevice.UseTcp();
            FrmSetup page = OpenSetup(frm);
            SheetView serial = Sheet(page, "fp_Serial_Sheet1"), names = Sheet(page, "fp_Name_Sheet1");
            // Combo cells get the exact item text, full-width colon and trailing space included,
            // since the round trip compares Text.
            serial.Cells.Get(2, 0).Value = "4：19200bps";
            serial.Cells.Get(2, 1).Value = "2：O,8,1 ";
            serial.Cells.Get(3, 0).Value = 9;
            serial.Cells.Get(4, 0).Value = 3;
            serial.Cells.Get(20, 0).Value = 247;
            names.Cells.Get(15, 0).Value = "Feeder-16";
            names.Cells.Get(0, 12).Value = "照明";
            // Each tab is downloaded while selected: the serial grid on tab 0, then the names grid
            // on tab 1.
            Assert.Equal(new[] { "Download successful" }, Click(page, "btn_Download"));
            SelectTab(page, 1);
            Assert.Equal(new[] { "Download successful" }, Click(page, "btn_Download"));
            frm.Close();

            // A fresh main window and page, so matching values below must come from the upload,
            // not the earlier grids.
            frm = Ui.StartMain();
            TestDevice.UseTcp();
            page = OpenSetup(frm);
            serial = Sheet(page, "fp_Serial_Sheet1");
            names = Sheet(page, "fp_Name_Sheet1");
            Assert.Equal(new[] { "Upload successful" }, Click(page, "btn_Upload"));
            SelectTab(page, 1);
            Assert.Equal(new[] { "Upload successful" }, Click(page, "btn_Upload"));
            Assert.Equal("4：19200bps", serial.Cells.Get(2, 0).Text);
            Assert.Equal("2：O,8,1 ", serial.Cells.Get(2, 1).Text);
            Assert.Equal("9", serial.Cells.Get(3, 0).Text);
            Assert.Equal("3", serial.Cells.Get(4, 0).Text);
            Assert.Equal("247", serial.Cells.Get(20, 0).Text);
            Assert.Equal("Feeder-16", names.Cells.Get(15, 0).Text);
            Assert.Equal("照明", names.Cells.Get(0, 12).Text);
            // Reads the shared Slave register directly, showing the download reached the device
            // and not only the grids.
            Assert.Equal(2, TestDevice.Slave.HoldingRegisters[0x0005]);
            frm.Close();
        }

        [Fact]
        public void Setup_DefaultsFillTheSelectedTab()
        {
            FrmMain frm = Ui.StartMain();
            FrmSetup page = OpenSetup(frm);
            // button1 fills only the selected tab: the names grid stays empty until tab 1 is
            // selected and the button is pressed again.
            Click(page, "button1");
            SheetView serial = Sheet(page, "fp_Serial_Sheet1"), names = Sheet(page, "fp_Name_Sheet1");
            Assert.Equal("3：9600bps", serial.Cells.Get(0, 0).Text);
            Assert.Equal("0：N,8,1 ", serial.Cells.Get(1, 1).Text);
            Assert.Equal("16", serial.Cells.Get(4, 0).Text);
            Assert.Equal("", names.Cells.Get(0, 0).Text);
            SelectTab(page, 1);
            Click(page, "button1");
            Assert.Equal("Module1", names.Cells.Get(0, 0).Text);
            Assert.Equal("Load12", names.Cells.Get(15, 12).Text);
            frm.Close();
        }

        [Fact]
        public void Setup_FailedLinkReportsAndLeavesGrids()
        {
            FrmMain frm = Ui.StartMain();
            TestDevice.UseSilent();
            FrmSetup page = OpenSetup(frm);
            SheetView serial = Sheet(page, "fp_Serial_Sheet1");
            // This value must survive the failed upload.
            serial.Cells.Get(3, 0).Value = 5;
            List<string> lstText = Click(page, "btn_Upload");
            Assert.Single(lstText);
            // Exactly one dialog, with the read error after the "Upload failed:" prefix.
            Assert.StartsWith("Upload failed:Error in read event", lstText[0]);
            Assert.Equal("5", serial.Cells.Get(3, 0).Text);
            Assert.StartsWith("Download failed:Error in write event", Click(page, "btn_Download")[0]);
            frm.Close();
        }
        #endregion

        [Fact]
        public void Help_ShowsDeviceVersionReadOverTheLink()
        {
            // Set before the window exists, because FrmHelp fills the version by itself after
            // Show.
            TestDevice.UseSerial();
            FrmHelp frm = new FrmHelp();
            frm.Show();
            TextBox txt = Ui.Field<TextBox>(frm, "txt_MainVersion");
            // Polls up to 50 × 100 ms, about 5 s, pumping messages, until the version box is
            // filled.
            for (int i = 0; i < 50 && txt.Text == ""; i++)
            {
                Thread.Sleep(100);
                Ui.Pump();
            }
            // Trailing NUL characters are trimmed before comparing with the device text.
            Assert.Equal(TestDevice.strVersion, txt.Text.TrimEnd('\0'));
            Assert.Equal("Software version", Ui.Field<Label>(frm, "label1").Text);
            frm.Close();
        }
    }
}
