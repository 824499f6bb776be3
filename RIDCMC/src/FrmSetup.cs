/*
 * Edits the device's communication parameters and its 16 measurement modules' names in two
 * spreadsheet pages, and moves them to and from the device as blocks of 16-bit registers. Every
 * button handler first copies the whole grid into a fresh ClsRIDCMC, changes only the part that
 * belongs to the page in iTabIndex, and writes back through ClsToGrid, so the other page keeps
 * what it shows. Parameters travel as one 40-register block. Names travel as 16 blocks of 68
 * registers, one request per module. Labels come from the language file, which Setmultilanguage
 * opens into ini on load.
 */
using System;
using System.Text;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using Language;
using BaseData;

namespace RIDCMC
{
    public partial class FrmSetup : System.Windows.Forms.Form
    {
        #region 寄存器地址
        /// <summary>
        /// 参数块：Com_Set[3,2]（6 个寄存器）、address、number、add[32]，共 40 个寄存器
        /// </summary>
        private const int PARAM_START = 0x0000;
        private const int PARAM_REGISTERS = 40;
        /// <summary>
        /// 名称块：每个测量模块一块，name1[i] 16 字节 + name[i, 0..11] 各 10 字节，共 68 个寄存器
        /// </summary>
        private const int NAME_START = 0x0100;
        /// <summary>
        /// 16 bytes for name1 plus 12 names of 10 bytes is 136 bytes, which is exactly 68
        /// registers, so the text fields fill the block with no padding.
        /// </summary>
        private const int NAME_REGISTERS = 68;
        private const int NAME1_BYTES = 16;
        private const int NAME_BYTES = 10;
        #endregion

        /// <summary>
        /// Set only by Setmultilanguage. If the Ini constructor throws there, this stays null, and
        /// each later ReadValue call throws inside the button handlers' try blocks, where the error
        /// is only logged.
        /// </summary>
        private Ini ini;
        /// <summary>
        /// 当前选中的页：0 参数设置，1 测量模块名称；上传、下载、默认值只作用于这一页
        /// </summary>
        private int iTabIndex = 0;

        public FrmSetup()
        {
            InitializeComponent();
        }

        private void FrmSetup_Load(object sender, EventArgs e)
        {
            Setmultilanguage();
        }

        private void FrmSetup_Activated(object sender, EventArgs e)
        {
            GlobalClass.FormType = 2;
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This is the only place iTabIndex changes, so it stays 0 until the user switches
            // pages.
            iTabIndex = tabControl1.SelectedIndex;
        }

        #region 多语言
        private void Setmultilanguage()
        {
            try
            {
                ini = new Ini(GlobalClass.strLanguage);
                this.Text = ini.ReadValue("Main", "Setup");
                tp_Serial.Text = ini.ReadValue("Setup", "Parameter");
                tp_Name.Text = ini.ReadValue("Setup", "Name");
                btn_Upload.Text = ini.ReadValue("Setup", "Upload");
                btn_Download.Text = ini.ReadValue("Setup", "Download");
                button1.Text = ini.ReadValue("Setup", "Default");
                fp_Serial_Sheet1.ColumnHeader.Cells.Get(0, 0).Value = ini.ReadValue("Setup", "BaudRate");
                fp_Serial_Sheet1.ColumnHeader.Cells.Get(0, 1).Value = ini.ReadValue("Setup", "Parity");
                for (int i = 0; i < 5; i++)
                {
                    fp_Serial_Sheet1.RowHeader.Cells.Get(i, 0).Value = ini.ReadValue("Setup", "Row" + i);
                }
                for (int i = 0; i < 16; i++)
                {
                    // Grid rows 5 to 20 hold the module addresses below the five fixed parameter
                    // rows. The format argument numbers the modules from 1, so the row at index 5
                    // shows module 1.
                    fp_Serial_Sheet1.RowHeader.Cells.Get(5 + i, 0).Value = string.Format(ini.ReadValue("Setup", "ModuleAddress"), i + 1);
                    fp_Name_Sheet1.RowHeader.Cells.Get(i, 0).Value = string.Format(ini.ReadValue("Setup", "Module"), i + 1);
                }
                fp_Name_Sheet1.ColumnHeader.Cells.Get(0, 0).Value = ini.ReadValue("Setup", "ModuleName");
                for (int j = 1; j < 13; j++)
                {
                    fp_Name_Sheet1.ColumnHeader.Cells.Get(0, j).Value = string.Format(ini.ReadValue("Setup", "LoadName"), j);
                }
            }
            catch (Exception ex)
            {
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmSetup:Setmultilanguage():" + ex.ToString());
            }
        }
        #endregion

        #region 表格与 ClsRIDCMC
        private void GridToCls(ClsRIDCMC cls)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    Cell cell = fp_Serial_Sheet1.Cells.Get(i, j);
                    // IndexOf returns -1 when the cell text is not one of the combo items, and Max
                    // turns that into index 0.
                    cls.Com_Set[i, j] = Math.Max(0, Array.IndexOf(((ComboBoxCellType)cell.CellType).Items, cell.Text));
                }
            }
            // Convert.ToInt32 gives 0 for a null cell value. Text that does not parse throws, and
            // the calling handler only logs it.
            cls.address = Convert.ToInt32(fp_Serial_Sheet1.Cells.Get(3, 0).Value);
            cls.number = Convert.ToInt32(fp_Serial_Sheet1.Cells.Get(4, 0).Value);
            // 表格显示 16 个测量模块地址（第 0 列），add 的其余项保持 0
            for (int i = 0; i < 16; i++)
            {
                cls.add[i] = Convert.ToInt32(fp_Serial_Sheet1.Cells.Get(5 + i, 0).Value);
                cls.name1[i] = fp_Name_Sheet1.Cells.Get(i, 0).Text;
                for (int j = 0; j < 12; j++)
                {
                    cls.name[i, j] = fp_Name_Sheet1.Cells.Get(i, j + 1).Text;
                }
            }
        }

        private void ClsToGrid(ClsRIDCMC cls)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    Cell cell = fp_Serial_Sheet1.Cells.Get(i, j);
                    string[] items = ((ComboBoxCellType)cell.CellType).Items;
                    // A stored index outside the item range is clamped. For example, 7 with 5
                    // items shows items[4], and -1 shows items[0].
                    cell.Value = items[Math.Min(Math.Max(cls.Com_Set[i, j], 0), items.Length - 1)];
                }
            }
            fp_Serial_Sheet1.Cells.Get(3, 0).Value = cls.address;
            fp_Serial_Sheet1.Cells.Get(4, 0).Value = cls.number;
            for (int i = 0; i < 16; i++)
            {
                fp_Serial_Sheet1.Cells.Get(5 + i, 0).Value = cls.add[i];
                fp_Name_Sheet1.Cells.Get(i, 0).Value = cls.name1[i];
                for (int j = 0; j < 12; j++)
                {
                    fp_Name_Sheet1.Cells.Get(i, j + 1).Value = cls.name[i, j];
                }
            }
        }
        #endregion

        #region ClsRIDCMC 与寄存器
        private static void SetRegister(byte[] buff, int iRegister, int iValue)
        {
            // Stores the high byte first. For example, value 0x1234 in register 2 sets
            // buff[4]=0x12 and buff[5]=0x34. The cast keeps only the low 16 bits.
            buff[iRegister * 2] = (byte)(iValue >> 8);
            buff[iRegister * 2 + 1] = (byte)iValue;
        }

        private static int GetRegister(byte[] buff, int iRegister)
        {
            // Each register occupies two bytes, so register n begins at byte 2n.
            return BaseData.BaseData.ByteToUInt16(buff, iRegister * 2);
        }

        /// <summary>
        /// 参数块：Com_Set 按行，随后 address、number、add
        /// </summary>
        private static byte[] ParamToBytes(ClsRIDCMC cls)
        {
            byte[] buff = new byte[PARAM_REGISTERS * 2];
            for (int i = 0; i < 6; i++)
                SetRegister(buff, i, cls.Com_Set[i / 2, i % 2]);
            SetRegister(buff, 6, cls.address);
            SetRegister(buff, 7, cls.number);
            for (int i = 0; i < 32; i++)
                SetRegister(buff, 8 + i, cls.add[i]);
            return buff;
        }

        private static void BytesToParam(byte[] buff, ClsRIDCMC cls)
        {
            for (int i = 0; i < 6; i++)
                cls.Com_Set[i / 2, i % 2] = GetRegister(buff, i);
            cls.address = GetRegister(buff, 6);
            cls.number = GetRegister(buff, 7);
            for (int i = 0; i < 32; i++)
                cls.add[i] = GetRegister(buff, 8 + i);
        }

        /// <summary>
        /// 文字按 Encoding.Default 编码，截断或补 0 到 iLength 字节
        /// </summary>
        private static void SetText(byte[] buff, int iOffset, int iLength, string strText)
        {
            byte[] bText = Encoding.Default.GetBytes(strText ?? "");
            // Only as many bytes as fit are copied, so a long name is cut at iLength bytes,
            // possibly inside a multibyte character. A short name leaves the rest of the
            // zero-filled new buffer as 0.
            Array.Copy(bText, 0, buff, iOffset, Math.Min(bText.Length, iLength));
        }

        private static string GetText(byte[] buff, int iOffset, int iLength)
        {
            // Removes the zero padding that SetText leaves, so a field that is all zeros reads
            // back as an empty string.
            return Encoding.Default.GetString(buff, iOffset, iLength).TrimEnd('\0');
        }

        private static byte[] NameToBytes(ClsRIDCMC cls, int iModule)
        {
            byte[] buff = new byte[NAME_REGISTERS * 2];
            SetText(buff, 0, NAME1_BYTES, cls.name1[iModule]);
            for (int j = 0; j < 12; j++)
                SetText(buff, NAME1_BYTES + j * NAME_BYTES, NAME_BYTES, cls.name[iModule, j]);
            return buff;
        }

        private static void BytesToName(byte[] buff, ClsRIDCMC cls, int iModule)
        {
            cls.name1[iModule] = GetText(buff, 0, NAME1_BYTES);
            for (int j = 0; j < 12; j++)
                cls.name[iModule, j] = GetText(buff, NAME1_BYTES + j * NAME_BYTES, NAME_BYTES);
        }

        private static bool ReadWrite(string gh, int iStart, ref byte[] buff, ref string messageH)
        {
            // Sends every connection setting from GlobalClass along with the start register as
            // four lowercase hex digits. For example, 0x0100 is sent as "0100".
            return SharingFunction.GETorSET(GlobalClass.strIP, GlobalClass.iPort, GlobalClass.strPortName, GlobalClass.iBaudRate, GlobalClass.iDatabits, GlobalClass.strParity, GlobalClass.strStopbits, GlobalClass.iWritetimeout, GlobalClass.iReadtimeout, GlobalClass.strAddress, gh, iStart.ToString("x4"), ref buff, ref messageH);
        }
        #endregion

        #region 上传（设备 → 表格）
        private void btn_Upload_Click(object sender, EventArgs e)
        {
            try
            {
                ClsRIDCMC cls = new ClsRIDCMC();
                // Filling cls from the grid first keeps the page that is not being read unchanged
                // when ClsToGrid later rewrites both pages.
                GridToCls(cls);
                string messageH = "";
                bool blResult = true;
                if (iTabIndex == 0)
                {
                    byte[] buff = new byte[PARAM_REGISTERS * 2];
                    blResult = ReadWrite("03", PARAM_START, ref buff, ref messageH);
                    if (blResult)
                        BytesToParam(buff, cls);
                }
                else
                {
                    // The loop stops at the first failed module. Names already read for earlier
                    // modules are then discarded, because the grid is updated only when every read
                    // succeeds.
                    for (int i = 0; i < 16 && blResult; i++)
                    {
                        byte[] buff = new byte[NAME_REGISTERS * 2];
                        // Module i's block starts at 0x0100 + 68i. For example, i=2 gives 392,
                        // sent as "0188".
                        blResult = ReadWrite("03", NAME_START + i * NAME_REGISTERS, ref buff, ref messageH);
                        if (blResult)
                            BytesToName(buff, cls, i);
                    }
                }
                // 全部读成功才写入表格，失败时表格保持原样
                if (blResult)
                {
                    ClsToGrid(cls);
                    MessageBox.Show(ini.ReadValue("Setup", "UploadSuccess"), btn_Upload.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                    MessageBox.Show(ini.ReadValue("Setup", "UploadFail") + messageH, btn_Upload.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmSetup:btn_Upload_Click:" + ex.ToString());
            }
        }
        #endregion

        #region 下载（表格 → 设备）
        private void btn_Download_Click(object sender, EventArgs e)
        {
            try
            {
                ClsRIDCMC cls = new ClsRIDCMC();
                GridToCls(cls);
                string messageH = "";
                bool blResult = true;
                if (iTabIndex == 0)
                {
                    byte[] buff = ParamToBytes(cls);
                    // The "10" request writes the 40-register block built by ParamToBytes from the
                    // grid values.
                    blResult = ReadWrite("10", PARAM_START, ref buff, ref messageH);
                }
                else
                {
                    // Each module is written separately. When one write fails, the loop stops, and
                    // the modules before it stay written on the device.
                    for (int i = 0; i < 16 && blResult; i++)
                    {
                        byte[] buff = NameToBytes(cls, i);
                        blResult = ReadWrite("10", NAME_START + i * NAME_REGISTERS, ref buff, ref messageH);
                    }
                }
                if (blResult)
                    MessageBox.Show(ini.ReadValue("Setup", "DownloadSuccess"), btn_Download.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(ini.ReadValue("Setup", "DownloadFail") + messageH, btn_Download.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmSetup:btn_Download_Click:" + ex.ToString());
            }
        }
        #endregion

        #region 默认值
        /// <summary>
        /// 默认值：三路通信 9600bps、N,8,1；C1 地址 1；测量模块 16 个，地址 2-17；
        /// 模块名 Module1-16，负载名 Load1-12
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                ClsRIDCMC cls = new ClsRIDCMC();
                // Reading the grid first means only the current page is reset to defaults, and the
                // other page is rewritten with its own values.
                GridToCls(cls);
                if (iTabIndex == 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        cls.Com_Set[i, 0] = 3;
                        cls.Com_Set[i, 1] = 0;
                    }
                    cls.address = 1;
                    cls.number = 16;
                    for (int i = 0; i < 16; i++)
                        cls.add[i] = i + 2;
                }
                else
                {
                    for (int i = 0; i < 16; i++)
                    {
                        cls.name1[i] = "Module" + (i + 1);
                        for (int j = 0; j < 12; j++)
                            cls.name[i, j] = "Load" + (j + 1);
                    }
                }
                // ClsToGrid writes both pages back. The default Com_Set values select combo items
                // 3 and 0, and ClsToGrid clamps them if the list is shorter.
                ClsToGrid(cls);
            }
            catch (Exception ex)
            {
                BaseData.BaseData.WriteLog(GlobalClass.blWriteLog, "FrmSetup:button1_Click:" + ex.ToString());
            }
        }
        #endregion
    }
}
