/*
 * Main MDI window with a menu. The Serial and Setup items share one handler. It records the open
 * page in GlobalClass.FormType (0 or 2), clears the shared clsbool flags and shows a reused,
 * maximised child. The language items set GlobalClass.strLanguage, relabel the menu, then rebuild
 * the current child so it reads its text again. Loading calls GlobalClass.ReadConfig before the
 * first relabel.
 */
using System;
using System.Windows.Forms;
using BaseData;
using Language;
namespace RIDCMC
{
    public partial class FrmMain : Form
    {
        #region 窗口声明 赋值
        /// <summary>
        /// 变量
        /// </summary>
        FrmSerial frmsp;
        /// <summary>
        /// One instance of each child page is kept and shown again until it is disposed; FormType
        /// replaces them when the language changes.
        /// </summary>
        FrmSetup frmset;
        /// <summary>
        /// Reader for the current language file, recreated on every SetMultiLanguage call.
        /// </summary>
        Ini ini;
        #endregion
        #region 菜单处理
        public FrmMain()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 菜单事件
        /// </summary>
        private void TSMI_Serial_Click(object sender, EventArgs e)
        {
            try
            {
                // Both the Serial and Setup items are wired to this handler, so the item's Name
                // picks the page; any other name matches no case and does nothing.
                ToolStripMenuItem clickedItem = (ToolStripMenuItem)sender;
                switch (clickedItem.Name)
                {
                    case "TSMI_Serial":
                        // FormType records which page is open so a later language change can
                        // rebuild it; 0 is this page, 2 the setup page.
                        GlobalClass.FormType = 0;
                        
                        // Setting Value raises ValueChanged on the shared flag before the page
                        // is shown.
                        GlobalClass.clsbool.Value = false;
                        // led is reset as well, but unlike Value it raises no event.
                        GlobalClass.clsbool.led = false;
                        // A closed child is disposed, so a new one is created; otherwise the
                        // existing instance is shown again with the same settings.
                        if (frmsp == null || frmsp.IsDisposed)
                        {
                            frmsp = new FrmSerial();
                            frmsp.MdiParent = this;
                            frmsp.WindowState = FormWindowState.Maximized;
                            frmsp.ControlBox = false;
                            frmsp.Height = this.Height;
                            frmsp.Show();
                         
                        }
                        else
                        {
                            frmsp.MdiParent = this;
                            frmsp.WindowState = FormWindowState.Maximized;
                            frmsp.ControlBox = false;
                            frmsp.Height = this.Height;
                            frmsp.Show();
                          
                        }
                        break;
                    case "TSMI_Setup":
                        GlobalClass.FormType = 2;
                       
                        // Same reset as for the serial page, so switching to either page clears
                        // the shared flag.
                        GlobalClass.clsbool.Value = false;
                        GlobalClass.clsbool.led = false;
                        if (frmset == null || frmset.IsDisposed)
                        {
                            frmset = new FrmSetup();
                            frmset.MdiParent = this;
                            frmset.WindowState = FormWindowState.Maximized;
                            frmset.ControlBox = false;
                            frmset.Height = this.Height;
                            frmset.Show();
                           
                        }
                        else
                        {
                            frmset.MdiParent = this;
                            frmset.WindowState = FormWindowState.Maximized;
                            frmset.ControlBox = false;
                            frmset.Height = this.Height;
                            frmset.Show();
                          
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, including a sender that is not a
                // ToolStripMenuItem, whose cast fails.
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmMain:TSMI_Serial_Click:" + ex.ToString());

            }
        }
        /// <summary>
        /// 帮助窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TSMI_Help_Click(object sender, EventArgs e)
        {
            // A new modal dialog each time; ShowDialog does not dispose the form on close, so it
            // is disposed right after.
            FrmHelp fmhp = new FrmHelp();
            fmhp.ShowDialog();
            fmhp.Dispose();
        } 
        #endregion

        private void TSMI_CN_Click(object sender, EventArgs e)
        {
            // The same assignments are repeated after this branch, so CN ends up ticked and EN
            // unticked whatever the previous state.
            if (!TSMI_CN.Checked)
            {
                TSMI_CN.Checked = true;
                TSMI_EN.Checked = false;
            }
            // SetMultiLanguage and FrmHelp both build their Ini reader from this language code.
            GlobalClass.strLanguage = "zh-CN";
            TSMI_CN.Checked = true;
            TSMI_EN.Checked = false;
            SetMultiLanguage();
            // Relabels the menu first, then rebuilds the open child so its text is read again in
            // the new language.
            FormType();
        }

        private void TSMI_EN_Click(object sender, EventArgs e)
        {
            if (!TSMI_EN.Checked)
            {
                TSMI_EN.Checked = true;
                TSMI_CN.Checked = false;
            }
            // Mirror of the Chinese handler, with the ticks reversed.
            GlobalClass.strLanguage = "en-US";
            TSMI_EN.Checked = true;
            TSMI_CN.Checked = false;
            SetMultiLanguage();
            FormType();
        }

        /// <summary>
        /// Rebuilds the page recorded in GlobalClass.FormType so its load code runs again under the
        /// current language. For 0, a missing or disposed page is simply created and an open one is
        /// closed and replaced; for 2 the existing frmset is closed first; any other value leaves
        /// the children alone.
        /// </summary>
        private void FormType()
        {
            switch (GlobalClass.FormType)
            {
                case 0://连接
                    if (frmsp == null || frmsp.IsDisposed)
                    {
                        frmsp = new FrmSerial();
                        frmsp.MdiParent = this;
                        frmsp.WindowState = FormWindowState.Maximized;
                        frmsp.ControlBox = false;
                        frmsp.Height = this.Height;
                        frmsp.Show();
                    }
                    else
                    {
                        // Closing an MDI child disposes it, so a new instance has to replace it
                        // rather than being shown again.
                        this.frmsp.Close();

                        frmsp = new FrmSerial();
                        frmsp.MdiParent = this;
                        frmsp.WindowState = FormWindowState.Maximized;
                        frmsp.ControlBox = false;
                        frmsp.Height = this.Height;
                        frmsp.Show();
                    }
                    break;
               
                case 2:
                    this.frmset.Close();
                    frmset = new FrmSetup();
                    frmset.MdiParent = this;
                    frmset.WindowState = FormWindowState.Maximized;
                    frmset.ControlBox = false;
                    frmset.Height = this.Height;
                    frmset.Show();
                    break;
            }
        }
        #region 多语言
        private void SetMultiLanguage()
        {
            try
            {
                // A new Ini is built from the current strLanguage on each call, so the menu
                // follows the latest choice; every key is read from the Main section.
                ini = new Ini(GlobalClass.strLanguage);
                TSMI_Language.Text = ini.ReadValue("Main", "LanguageSetting");
                TSMI_Serial.Text = ini.ReadValue("Main", "Serial");
                TSMI_Setup.Text = ini.ReadValue("Main", "Setup");
                TSMI_Help.Text = ini.ReadValue("Main", "Help");
                TSMI_CN.Text = ini.ReadValue("Main", "Chinese");
                TSMI_EN.Text = ini.ReadValue("Main", "English");

            }
            catch (Exception ex)
            {
                // An exception stops the relabelling where it occurred; labels not yet set keep
                // their previous text.
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmMain:SetMultiLanguage():" + ex.ToString());

            }
        } 
        #endregion

        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Configuration is read before the menu is labelled, so SetMultiLanguage uses whatever
            // strLanguage holds after ReadConfig.
            GlobalClass.ReadConfig();

            SetMultiLanguage();
        }



    }
}
