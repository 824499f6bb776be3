/*
 * Checks startup from Config.ini in the program directory, ReadConfig with missing keys, and the
 * runtime language switch. Tests that edit the file keep its old text, write it back in finally
 * and call ReadConfig again, so GlobalClass matches the file for the tests that follow.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BaseData;
using Xunit;

namespace RIDCMC.Tests
{
    public class StartTests
    {
        private static readonly string strConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini");

        [Fact]
        public void Start_ReadsConfigAndShowsMenuInConfiguredLanguage()
        {
            string strOld = File.ReadAllText(strConfig);
            try
            {
                // Only the exact "Language=en-US" and "Port=502" lines are rewritten; other
                // settings stay as they are.
                File.WriteAllText(strConfig, strOld.Replace("Language=en-US", "Language=zh-CN").Replace("Port=502", "Port=1502"));
                FrmMain frm = Ui.StartMain();
                Assert.Equal("zh-CN", GlobalClass.strLanguage);
                Assert.Equal(1502, GlobalClass.iPort);
                Assert.Equal("连接", Ui.Field<ToolStripMenuItem>(frm, "TSMI_Serial").Text);
                Assert.Equal("设置", Ui.Field<ToolStripMenuItem>(frm, "TSMI_Setup").Text);
                frm.Close();
            }
            finally
            {
                File.WriteAllText(strConfig, strOld);
                GlobalClass.ReadConfig();
            }
        }

        [Fact]
        public void ReadConfig_MissingKeysKeepDefaults()
        {
            string strOld = File.ReadAllText(strConfig);
            try
            {
                // Set before reading, so the assert below shows a key absent from the file keeps
                // its current value, while an empty IP= line gives an empty string.
                GlobalClass.iBaudRate = 4800;
                File.WriteAllText(strConfig, "[Config]\nIP=\nAddress=7\n");
                GlobalClass.ReadConfig();
                Assert.Equal("", GlobalClass.strIP);
                Assert.Equal("7", GlobalClass.strAddress);
                Assert.Equal(4800, GlobalClass.iBaudRate);
            }
            finally
            {
                File.WriteAllText(strConfig, strOld);
                GlobalClass.ReadConfig();
            }
        }

        [Fact]
        public void LanguageSwitch_ChangesMenuAndRebuildsOpenPage()
        {
            FrmMain frm = Ui.StartMain();
            Assert.Equal("Connection", Ui.Field<ToolStripMenuItem>(frm, "TSMI_Serial").Text);
            Ui.Field<ToolStripMenuItem>(frm, "TSMI_Setup").PerformClick();
            Ui.Pump();
            FrmSetup frmOld = Ui.Field<FrmSetup>(frm, "frmset");
            Assert.Equal("Upload", Ui.Field<Button>(frmOld, "btn_Upload").Text);

            // The private handler is invoked by reflection; the open setup page is disposed and
            // rebuilt with Chinese texts.
            Ui.Call(frm, "TSMI_CN_Click");
            Ui.Pump();
            FrmSetup frmNew = Ui.Field<FrmSetup>(frm, "frmset");
            Assert.Equal("帮助", Ui.Field<ToolStripMenuItem>(frm, "TSMI_Help").Text);
            Assert.True(frmOld.IsDisposed);
            Assert.Equal("上传", Ui.Field<Button>(frmNew, "btn_Upload").Text);
            Assert.True(Ui.Field<ToolStripMenuItem>(frm, "TSMI_CN").Checked);
            // Switches back to English, because the language is shared static state and other
            // tests expect English texts.
            Ui.Call(frm, "TSMI_EN_Click");
            frm.Close();
        }
    }
}
