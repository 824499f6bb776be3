namespace RIDCMC
{
    partial class FrmMain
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
            this.Menu = new System.Windows.Forms.MenuStrip();
            this.TSMI_Language = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMI_CN = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMI_EN = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMI_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMI_Serial = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMI_Setup = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // Menu
            // 
            this.Menu.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSMI_Language,
            this.TSMI_Serial,
            this.TSMI_Setup,
            this.TSMI_Help});
            this.Menu.Location = new System.Drawing.Point(0, 0);
            this.Menu.Name = "Menu";
            this.Menu.Size = new System.Drawing.Size(1026, 25);
            this.Menu.TabIndex = 4;
            this.Menu.Text = "menuStrip1";
            // 
            // TSMI_Language
            // 
            this.TSMI_Language.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSMI_CN,
            this.TSMI_EN});
            this.TSMI_Language.Name = "TSMI_Language";
            this.TSMI_Language.Size = new System.Drawing.Size(44, 21);
            this.TSMI_Language.Text = "语言";
            this.TSMI_Language.Visible = false;
            // 
            // TSMI_CN
            // 
            this.TSMI_CN.Name = "TSMI_CN";
            this.TSMI_CN.Size = new System.Drawing.Size(100, 22);
            this.TSMI_CN.Text = "中文";
            this.TSMI_CN.Click += new System.EventHandler(this.TSMI_CN_Click);
            // 
            // TSMI_EN
            // 
            this.TSMI_EN.Checked = true;
            this.TSMI_EN.CheckState = System.Windows.Forms.CheckState.Checked;
            this.TSMI_EN.Name = "TSMI_EN";
            this.TSMI_EN.Size = new System.Drawing.Size(100, 22);
            this.TSMI_EN.Text = "英语";
            this.TSMI_EN.Click += new System.EventHandler(this.TSMI_EN_Click);
            // 
            // TSMI_Help
            // 
            this.TSMI_Help.Name = "TSMI_Help";
            this.TSMI_Help.Size = new System.Drawing.Size(44, 21);
            this.TSMI_Help.Text = "帮助";
            this.TSMI_Help.Click += new System.EventHandler(this.TSMI_Help_Click);
            // 
            // TSMI_Serial
            // 
            this.TSMI_Serial.Name = "TSMI_Serial";
            this.TSMI_Serial.Size = new System.Drawing.Size(44, 21);
            this.TSMI_Serial.Text = "连接";
            this.TSMI_Serial.Click += new System.EventHandler(this.TSMI_Serial_Click);
            // 
            // TSMI_Setup
            // 
            this.TSMI_Setup.Name = "TSMI_Setup";
            this.TSMI_Setup.Size = new System.Drawing.Size(44, 21);
            this.TSMI_Setup.Text = "设置";
            this.TSMI_Setup.Click += new System.EventHandler(this.TSMI_Serial_Click);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::RIDCMC.Properties.Resources.TORTERIX1;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(1026, 606);
            this.Controls.Add(this.Menu);
            this.DoubleBuffered = true;
            this.IsMdiContainer = true;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RI-DCM-C_View";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.Menu.ResumeLayout(false);
            this.Menu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip Menu;
        private System.Windows.Forms.ToolStripMenuItem TSMI_Language;
        private System.Windows.Forms.ToolStripMenuItem TSMI_CN;
        private System.Windows.Forms.ToolStripMenuItem TSMI_EN;
        private System.Windows.Forms.ToolStripMenuItem TSMI_Help;
        private System.Windows.Forms.ToolStripMenuItem TSMI_Serial;
        private System.Windows.Forms.ToolStripMenuItem TSMI_Setup;
    }
}
