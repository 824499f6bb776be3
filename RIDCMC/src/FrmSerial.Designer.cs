namespace RIDCMC
{
    partial class FrmSerial
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.lbl_IP = new System.Windows.Forms.Label();
            this.txt_IP = new System.Windows.Forms.TextBox();
            this.lbl_Port = new System.Windows.Forms.Label();
            this.txt_Port = new System.Windows.Forms.TextBox();
            this.lbl_PortName = new System.Windows.Forms.Label();
            this.cmb_PortName = new System.Windows.Forms.ComboBox();
            this.lbl_BaudRate = new System.Windows.Forms.Label();
            this.cmb_BaudRate = new System.Windows.Forms.ComboBox();
            this.lbl_Databits = new System.Windows.Forms.Label();
            this.cmb_Databits = new System.Windows.Forms.ComboBox();
            this.lbl_Parity = new System.Windows.Forms.Label();
            this.cmb_Parity = new System.Windows.Forms.ComboBox();
            this.lbl_Stopbits = new System.Windows.Forms.Label();
            this.cmb_Stopbits = new System.Windows.Forms.ComboBox();
            this.lbl_Writetimeout = new System.Windows.Forms.Label();
            this.txt_Writetimeout = new System.Windows.Forms.TextBox();
            this.lbl_Readtimeout = new System.Windows.Forms.Label();
            this.txt_Readtimeout = new System.Windows.Forms.TextBox();
            this.lbl_Address = new System.Windows.Forms.Label();
            this.txt_Address = new System.Windows.Forms.TextBox();
            this.btn_Connect = new System.Windows.Forms.Button();
            this.lbl_Version = new System.Windows.Forms.Label();
            this.txt_Version = new System.Windows.Forms.TextBox();
            this.lbl_State = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbl_IP
            // 
            this.lbl_IP.AutoSize = true;
            this.lbl_IP.Location = new System.Drawing.Point(64, 43);
            this.lbl_IP.Name = "lbl_IP";
            this.lbl_IP.TabIndex = 0;
            this.lbl_IP.Text = "IP（空：串口）";
            // 
            // txt_IP
            // 
            this.txt_IP.Location = new System.Drawing.Point(181, 40);
            this.txt_IP.Name = "txt_IP";
            this.txt_IP.Size = new System.Drawing.Size(147, 21);
            this.txt_IP.TabIndex = 1;
            // 
            // lbl_Port
            // 
            this.lbl_Port.AutoSize = true;
            this.lbl_Port.Location = new System.Drawing.Point(64, 77);
            this.lbl_Port.Name = "lbl_Port";
            this.lbl_Port.TabIndex = 2;
            this.lbl_Port.Text = "端口";
            // 
            // txt_Port
            // 
            this.txt_Port.Location = new System.Drawing.Point(181, 74);
            this.txt_Port.Name = "txt_Port";
            this.txt_Port.Size = new System.Drawing.Size(147, 21);
            this.txt_Port.TabIndex = 3;
            // 
            // lbl_PortName
            // 
            this.lbl_PortName.AutoSize = true;
            this.lbl_PortName.Location = new System.Drawing.Point(64, 111);
            this.lbl_PortName.Name = "lbl_PortName";
            this.lbl_PortName.TabIndex = 4;
            this.lbl_PortName.Text = "串口";
            // 
            // cmb_PortName
            // 
            this.cmb_PortName.Location = new System.Drawing.Point(181, 108);
            this.cmb_PortName.Name = "cmb_PortName";
            this.cmb_PortName.Size = new System.Drawing.Size(147, 21);
            this.cmb_PortName.TabIndex = 5;
            // 
            // lbl_BaudRate
            // 
            this.lbl_BaudRate.AutoSize = true;
            this.lbl_BaudRate.Location = new System.Drawing.Point(64, 145);
            this.lbl_BaudRate.Name = "lbl_BaudRate";
            this.lbl_BaudRate.TabIndex = 6;
            this.lbl_BaudRate.Text = "波特率";
            // 
            // cmb_BaudRate
            // 
            this.cmb_BaudRate.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "19200"});
            this.cmb_BaudRate.Location = new System.Drawing.Point(181, 142);
            this.cmb_BaudRate.Name = "cmb_BaudRate";
            this.cmb_BaudRate.Size = new System.Drawing.Size(147, 21);
            this.cmb_BaudRate.TabIndex = 7;
            // 
            // lbl_Databits
            // 
            this.lbl_Databits.AutoSize = true;
            this.lbl_Databits.Location = new System.Drawing.Point(64, 179);
            this.lbl_Databits.Name = "lbl_Databits";
            this.lbl_Databits.TabIndex = 8;
            this.lbl_Databits.Text = "数据位";
            // 
            // cmb_Databits
            // 
            this.cmb_Databits.Items.AddRange(new object[] {
            "7",
            "8"});
            this.cmb_Databits.Location = new System.Drawing.Point(181, 176);
            this.cmb_Databits.Name = "cmb_Databits";
            this.cmb_Databits.Size = new System.Drawing.Size(147, 21);
            this.cmb_Databits.TabIndex = 9;
            // 
            // lbl_Parity
            // 
            this.lbl_Parity.AutoSize = true;
            this.lbl_Parity.Location = new System.Drawing.Point(64, 213);
            this.lbl_Parity.Name = "lbl_Parity";
            this.lbl_Parity.TabIndex = 10;
            this.lbl_Parity.Text = "校验";
            // 
            // cmb_Parity
            // 
            this.cmb_Parity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Parity.Items.AddRange(new object[] {
            "None",
            "Odd",
            "Even",
            "Mark",
            "Space"});
            this.cmb_Parity.Location = new System.Drawing.Point(181, 210);
            this.cmb_Parity.Name = "cmb_Parity";
            this.cmb_Parity.Size = new System.Drawing.Size(147, 21);
            this.cmb_Parity.TabIndex = 11;
            // 
            // lbl_Stopbits
            // 
            this.lbl_Stopbits.AutoSize = true;
            this.lbl_Stopbits.Location = new System.Drawing.Point(64, 247);
            this.lbl_Stopbits.Name = "lbl_Stopbits";
            this.lbl_Stopbits.TabIndex = 12;
            this.lbl_Stopbits.Text = "停止位";
            // 
            // cmb_Stopbits
            // 
            this.cmb_Stopbits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Stopbits.Items.AddRange(new object[] {
            "One",
            "OnePointFive",
            "Two"});
            this.cmb_Stopbits.Location = new System.Drawing.Point(181, 244);
            this.cmb_Stopbits.Name = "cmb_Stopbits";
            this.cmb_Stopbits.Size = new System.Drawing.Size(147, 21);
            this.cmb_Stopbits.TabIndex = 13;
            // 
            // lbl_Writetimeout
            // 
            this.lbl_Writetimeout.AutoSize = true;
            this.lbl_Writetimeout.Location = new System.Drawing.Point(64, 281);
            this.lbl_Writetimeout.Name = "lbl_Writetimeout";
            this.lbl_Writetimeout.TabIndex = 14;
            this.lbl_Writetimeout.Text = "写超时(ms)";
            // 
            // txt_Writetimeout
            // 
            this.txt_Writetimeout.Location = new System.Drawing.Point(181, 278);
            this.txt_Writetimeout.Name = "txt_Writetimeout";
            this.txt_Writetimeout.Size = new System.Drawing.Size(147, 21);
            this.txt_Writetimeout.TabIndex = 15;
            // 
            // lbl_Readtimeout
            // 
            this.lbl_Readtimeout.AutoSize = true;
            this.lbl_Readtimeout.Location = new System.Drawing.Point(64, 315);
            this.lbl_Readtimeout.Name = "lbl_Readtimeout";
            this.lbl_Readtimeout.TabIndex = 16;
            this.lbl_Readtimeout.Text = "读超时(ms)";
            // 
            // txt_Readtimeout
            // 
            this.txt_Readtimeout.Location = new System.Drawing.Point(181, 312);
            this.txt_Readtimeout.Name = "txt_Readtimeout";
            this.txt_Readtimeout.Size = new System.Drawing.Size(147, 21);
            this.txt_Readtimeout.TabIndex = 17;
            // 
            // lbl_Address
            // 
            this.lbl_Address.AutoSize = true;
            this.lbl_Address.Location = new System.Drawing.Point(64, 349);
            this.lbl_Address.Name = "lbl_Address";
            this.lbl_Address.TabIndex = 18;
            this.lbl_Address.Text = "设备地址";
            // 
            // txt_Address
            // 
            this.txt_Address.Location = new System.Drawing.Point(181, 346);
            this.txt_Address.Name = "txt_Address";
            this.txt_Address.Size = new System.Drawing.Size(147, 21);
            this.txt_Address.TabIndex = 19;
            // 
            // btn_Connect
            // 
            this.btn_Connect.Location = new System.Drawing.Point(181, 380);
            this.btn_Connect.Name = "btn_Connect";
            this.btn_Connect.Size = new System.Drawing.Size(120, 40);
            this.btn_Connect.TabIndex = 20;
            this.btn_Connect.Text = "连接";
            this.btn_Connect.UseVisualStyleBackColor = true;
            this.btn_Connect.Click += new System.EventHandler(this.btn_Connect_Click);
            // 
            // lbl_Version
            // 
            this.lbl_Version.AutoSize = true;
            this.lbl_Version.Location = new System.Drawing.Point(64, 443);
            this.lbl_Version.Name = "lbl_Version";
            this.lbl_Version.TabIndex = 21;
            this.lbl_Version.Text = "RI-DCM-C版本";
            // 
            // txt_Version
            // 
            this.txt_Version.Location = new System.Drawing.Point(181, 440);
            this.txt_Version.Name = "txt_Version";
            this.txt_Version.ReadOnly = true;
            this.txt_Version.Size = new System.Drawing.Size(400, 21);
            this.txt_Version.TabIndex = 22;
            // 
            // lbl_State
            // 
            this.lbl_State.BackColor = System.Drawing.Color.Gray;
            this.lbl_State.Location = new System.Drawing.Point(340, 40);
            this.lbl_State.Name = "lbl_State";
            this.lbl_State.Size = new System.Drawing.Size(24, 24);
            this.lbl_State.TabIndex = 23;
            // 
            // FrmSerial
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1026, 603);
            this.Controls.Add(this.lbl_State);
            this.Controls.Add(this.txt_Version);
            this.Controls.Add(this.lbl_Version);
            this.Controls.Add(this.btn_Connect);
            this.Controls.Add(this.txt_Address);
            this.Controls.Add(this.lbl_Address);
            this.Controls.Add(this.txt_Readtimeout);
            this.Controls.Add(this.lbl_Readtimeout);
            this.Controls.Add(this.txt_Writetimeout);
            this.Controls.Add(this.lbl_Writetimeout);
            this.Controls.Add(this.cmb_Stopbits);
            this.Controls.Add(this.lbl_Stopbits);
            this.Controls.Add(this.cmb_Parity);
            this.Controls.Add(this.lbl_Parity);
            this.Controls.Add(this.cmb_Databits);
            this.Controls.Add(this.lbl_Databits);
            this.Controls.Add(this.cmb_BaudRate);
            this.Controls.Add(this.lbl_BaudRate);
            this.Controls.Add(this.cmb_PortName);
            this.Controls.Add(this.lbl_PortName);
            this.Controls.Add(this.txt_Port);
            this.Controls.Add(this.lbl_Port);
            this.Controls.Add(this.txt_IP);
            this.Controls.Add(this.lbl_IP);
            this.Name = "FrmSerial";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "连接";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmSerial_FormClosed);
            this.Load += new System.EventHandler(this.FrmSerial_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbl_IP;
        private System.Windows.Forms.TextBox txt_IP;
        private System.Windows.Forms.Label lbl_Port;
        private System.Windows.Forms.TextBox txt_Port;
        private System.Windows.Forms.Label lbl_PortName;
        private System.Windows.Forms.ComboBox cmb_PortName;
        private System.Windows.Forms.Label lbl_BaudRate;
        private System.Windows.Forms.ComboBox cmb_BaudRate;
        private System.Windows.Forms.Label lbl_Databits;
        private System.Windows.Forms.ComboBox cmb_Databits;
        private System.Windows.Forms.Label lbl_Parity;
        private System.Windows.Forms.ComboBox cmb_Parity;
        private System.Windows.Forms.Label lbl_Stopbits;
        private System.Windows.Forms.ComboBox cmb_Stopbits;
        private System.Windows.Forms.Label lbl_Writetimeout;
        private System.Windows.Forms.TextBox txt_Writetimeout;
        private System.Windows.Forms.Label lbl_Readtimeout;
        private System.Windows.Forms.TextBox txt_Readtimeout;
        private System.Windows.Forms.Label lbl_Address;
        private System.Windows.Forms.TextBox txt_Address;
        private System.Windows.Forms.Button btn_Connect;
        private System.Windows.Forms.Label lbl_Version;
        private System.Windows.Forms.TextBox txt_Version;
        private System.Windows.Forms.Label lbl_State;
    }
}
