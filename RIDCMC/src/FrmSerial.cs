/*
 * Connection page that shows and edits the communication settings kept in GlobalClass. On load it
 * fills labels from the language ini, lists the machine's serial ports, copies the stored settings
 * into the controls and follows GlobalClass.clsbool with a colored light. Connect writes the
 * controls back to GlobalClass, reads 16 registers from 0xFF00 through SharingFunction.GETorSET
 * and shows them as the version text, or shows the error.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Language;
using BaseData;

namespace RIDCMC
{
    /// <summary>
    /// 连接页：编辑 GlobalClass 中的通讯参数，连接时读取设备版本号（FF00，16 个寄存器）
    /// </summary>
    public partial class FrmSerial : Form
    {
        private Ini ini;
        public FrmSerial()
        {
            InitializeComponent();
        }

        private void FrmSerial_Load(object sender, EventArgs e)
        {
            Setmultilanguage();
            cmb_PortName.Items.AddRange(SerialPort.GetPortNames());
            txt_IP.Text = GlobalClass.strIP;
            txt_Port.Text = GlobalClass.iPort.ToString();
            cmb_PortName.Text = GlobalClass.strPortName;
            cmb_BaudRate.Text = GlobalClass.iBaudRate.ToString();
            cmb_Databits.Text = GlobalClass.iDatabits.ToString();
            cmb_Parity.Text = GlobalClass.strParity;
            cmb_Stopbits.Text = GlobalClass.strStopbits;
            txt_Writetimeout.Text = GlobalClass.iWritetimeout.ToString();
            txt_Readtimeout.Text = GlobalClass.iReadtimeout.ToString();
            txt_Address.Text = GlobalClass.strAddress;
            // 连接状态灯跟随 clsbool
            GlobalClass.clsbool.ValueChanged += clsbool_ValueChanged;
            // Called once directly so the light reflects the current value as soon as the form
            // opens.
            clsbool_ValueChanged(null, null);
        }

        private void FrmSerial_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The handler is attached to a shared object, so it is removed here to stop it
            // reaching this closed form.
            GlobalClass.clsbool.ValueChanged -= clsbool_ValueChanged;
        }

        private void clsbool_ValueChanged(object sender, EventArgs e)
        {
            lbl_State.BackColor = GlobalClass.clsbool.Value ? Color.Lime : Color.Gray;
        }

        #region 多语言
        private void Setmultilanguage()
        {
            // Missing keys or a missing language file give an empty string, leaving that text
            // blank.
            ini = new Ini(GlobalClass.strLanguage);
            this.Text = ini.ReadValue("Main", "Serial");
            lbl_IP.Text = ini.ReadValue("Serial", "IP");
            lbl_Port.Text = ini.ReadValue("Serial", "Port");
            lbl_PortName.Text = ini.ReadValue("Serial", "PortName");
            lbl_BaudRate.Text = ini.ReadValue("Serial", "BaudRate");
            lbl_Databits.Text = ini.ReadValue("Serial", "DataBits");
            lbl_Parity.Text = ini.ReadValue("Serial", "Parity");
            lbl_Stopbits.Text = ini.ReadValue("Serial", "StopBits");
            lbl_Writetimeout.Text = ini.ReadValue("Serial", "WriteTimeout");
            lbl_Readtimeout.Text = ini.ReadValue("Serial", "ReadTimeout");
            lbl_Address.Text = ini.ReadValue("Serial", "Address");
            btn_Connect.Text = ini.ReadValue("Serial", "Connect");
            lbl_Version.Text = ini.ReadValue("Help", "Version");
        }
        #endregion

        #region 连接
        private void btn_Connect_Click(object sender, EventArgs e)
        {
            try
            {
                // Settings are saved one by one before the read; if a number field does not parse,
                // the fields before it are already stored and the rest keep their old values.
                GlobalClass.strIP = txt_IP.Text.Trim();
                GlobalClass.iPort = int.Parse(txt_Port.Text);
                GlobalClass.strPortName = cmb_PortName.Text.Trim();
                GlobalClass.iBaudRate = int.Parse(cmb_BaudRate.Text);
                GlobalClass.iDatabits = int.Parse(cmb_Databits.Text);
                GlobalClass.strParity = cmb_Parity.Text;
                GlobalClass.strStopbits = cmb_Stopbits.Text;
                GlobalClass.iWritetimeout = int.Parse(txt_Writetimeout.Text);
                GlobalClass.iReadtimeout = int.Parse(txt_Readtimeout.Text);
                GlobalClass.strAddress = txt_Address.Text.Trim();

                // 32 bytes make GETorSET read 16 registers.
                byte[] buff = new byte[32];
                string messageH = "";
                bool blConnect = SharingFunction.GETorSET(GlobalClass.strIP, GlobalClass.iPort, GlobalClass.strPortName, GlobalClass.iBaudRate, GlobalClass.iDatabits, GlobalClass.strParity, GlobalClass.strStopbits, GlobalClass.iWritetimeout, GlobalClass.iReadtimeout, GlobalClass.strAddress, "03", "ff00", ref buff, ref messageH);
                // Value is what clsbool_ValueChanged reads to color the light.
                GlobalClass.clsbool.led = blConnect;
                GlobalClass.clsbool.Value = blConnect;
                // Decodes the 32 bytes with Encoding.Default and trims the trailing zero padding;
                // on failure shows GETorSET's message.
                txt_Version.Text = blConnect ? Encoding.Default.GetString(buff, 0, 32).TrimEnd('\0') : messageH;
            }
            catch (Exception ex)
            {
                txt_Version.Text = ex.Message;
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmSerial:btn_Connect_Click:" + ex.ToString());
            }
        }
        #endregion
    }
}
