/*
 * Shows a help dialog. On load it fills its labels from the language file chosen by
 * GlobalClass.strLanguage. On a thread-pool thread it queries the connected device through
 * SharingFunction.GETorSET and writes the returned bytes into a read-only box. The connection
 * settings all come from GlobalClass, and any exception during the query is logged, leaving the
 * box as it was.
 */
using System;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Language;
using BaseData;

namespace RIDCMC
{
    public partial class FrmHelp : Form
    {
        private Ini ini;
        public FrmHelp()
        {
            InitializeComponent();
        }

        private void FrmHelp_Load(object sender, EventArgs e)
        {
            // Turns off cross-thread checks so that ReadVersion, running on a pool thread, can set
            // txt_MainVersion.Text directly.
            Form.CheckForIllegalCrossThreadCalls = false;
            // The query is queued before the labels are set, so it runs alongside the rest of
            // loading and the dialog appears without waiting for the device.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ReadVersion));
            Setmultilanguage();
        }

        private void Setmultilanguage()
        {
            ini = new Ini(GlobalClass.strLanguage);
            this.Text = ini.ReadValue("Main", "Help");
            label1.Text = ini.ReadValue("Help", "SoftwareVersion");
            label2.Text = ini.ReadValue("Help", "Version");
        }

        #region 读取主机版本号
        private void ReadVersion(object o)
        {
            try
            {
                byte[] buff = new byte[32];
                string messageH = "";
                string gh = "03";
                string st = "ff00";

                // The two command strings are passed through unchanged; buff and messageH are
                // filled by reference, and the box is only written when the call reports success.
                if (SharingFunction.GETorSET(GlobalClass.strIP, GlobalClass.iPort, GlobalClass.strPortName, GlobalClass.iBaudRate, GlobalClass.iDatabits, GlobalClass.strParity, GlobalClass.strStopbits, GlobalClass.iWritetimeout, GlobalClass.iReadtimeout, GlobalClass.strAddress, gh, st, ref buff, ref messageH))
                {
                    // All 32 bytes are decoded with the system default code page and nothing is
                    // trimmed, so unused bytes in the buffer also end up in the text.
                    txt_MainVersion.Text = Encoding.Default.GetString(buff, 0, 32);
                }
            }
            catch (Exception ex)
            {
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmHelp:ReadVersion(object o):" + ex.ToString());

            }
        } 
        #endregion
    }
}
