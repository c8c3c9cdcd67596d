namespace WinCalverex
{
    partial class FormCercaProd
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCercaProd));
            this.label1 = new System.Windows.Forms.Label();
            this.txtMinsan = new System.Windows.Forms.TextBox();
            this.btnPaste = new System.Windows.Forms.Button();
            this.btnCerca1 = new System.Windows.Forms.Button();
            this.btnChiudi = new System.Windows.Forms.Button();
            this.radio1 = new System.Windows.Forms.RadioButton();
            this.radio2 = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnRm = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSearch = new System.Windows.Forms.Label();
            this.linkUfi = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Prodotto:";
            // 
            // txtMinsan
            // 
            this.txtMinsan.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.txtMinsan.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMinsan.Location = new System.Drawing.Point(62, 21);
            this.txtMinsan.Name = "txtMinsan";
            this.txtMinsan.Size = new System.Drawing.Size(167, 22);
            this.txtMinsan.TabIndex = 1;
            // 
            // btnPaste
            // 
            this.btnPaste.Image = global::WinCalverex.Properties.Resources.paste;
            this.btnPaste.Location = new System.Drawing.Point(235, 18);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(28, 29);
            this.btnPaste.TabIndex = 2;
            this.btnPaste.UseVisualStyleBackColor = true;
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // btnCerca1
            // 
            this.btnCerca1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCerca1.Location = new System.Drawing.Point(7, 98);
            this.btnCerca1.Name = "btnCerca1";
            this.btnCerca1.Size = new System.Drawing.Size(94, 29);
            this.btnCerca1.TabIndex = 3;
            this.btnCerca1.Text = "Avvia ricerca";
            this.btnCerca1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCerca1.UseVisualStyleBackColor = true;
            this.btnCerca1.Click += new System.EventHandler(this.btnCerca1_Click);
            // 
            // btnChiudi
            // 
            this.btnChiudi.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnChiudi.Location = new System.Drawing.Point(215, 98);
            this.btnChiudi.Name = "btnChiudi";
            this.btnChiudi.Size = new System.Drawing.Size(94, 29);
            this.btnChiudi.TabIndex = 4;
            this.btnChiudi.Text = "Chiudi";
            this.btnChiudi.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnChiudi.UseVisualStyleBackColor = true;
            this.btnChiudi.Click += new System.EventHandler(this.btnChiudi_Click);
            // 
            // radio1
            // 
            this.radio1.AutoSize = true;
            this.radio1.Checked = true;
            this.radio1.Location = new System.Drawing.Point(229, 51);
            this.radio1.Name = "radio1";
            this.radio1.Size = new System.Drawing.Size(31, 17);
            this.radio1.TabIndex = 5;
            this.radio1.TabStop = true;
            this.radio1.Text = "1";
            this.radio1.UseVisualStyleBackColor = true;
            this.radio1.CheckedChanged += new System.EventHandler(this.radio1_CheckedChanged);
            // 
            // radio2
            // 
            this.radio2.AutoSize = true;
            this.radio2.Location = new System.Drawing.Point(266, 51);
            this.radio2.Name = "radio2";
            this.radio2.Size = new System.Drawing.Size(31, 17);
            this.radio2.TabIndex = 6;
            this.radio2.Text = "2";
            this.radio2.UseVisualStyleBackColor = true;
            this.radio2.CheckedChanged += new System.EventHandler(this.radio1_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnRm);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.radio2);
            this.groupBox1.Controls.Add(this.txtMinsan);
            this.groupBox1.Controls.Add(this.radio1);
            this.groupBox1.Controls.Add(this.btnPaste);
            this.groupBox1.Location = new System.Drawing.Point(7, 1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(302, 73);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            // 
            // btnRm
            // 
            this.btnRm.Image = global::WinCalverex.Properties.Resources.delete;
            this.btnRm.Location = new System.Drawing.Point(269, 18);
            this.btnRm.Name = "btnRm";
            this.btnRm.Size = new System.Drawing.Size(28, 29);
            this.btnRm.TabIndex = 8;
            this.btnRm.UseVisualStyleBackColor = true;
            this.btnRm.Click += new System.EventHandler(this.btnRm_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(153, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Pezzi cercati:";
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.ForeColor = System.Drawing.Color.Red;
            this.lblSearch.Location = new System.Drawing.Point(8, 77);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(141, 13);
            this.lblSearch.TabIndex = 8;
            this.lblSearch.Text = "Ricerca in corso attendere...";
            this.lblSearch.Visible = false;
            // 
            // linkUfi
            // 
            this.linkUfi.AutoSize = true;
            this.linkUfi.Location = new System.Drawing.Point(124, 114);
            this.linkUfi.Name = "linkUfi";
            this.linkUfi.Size = new System.Drawing.Size(67, 13);
            this.linkUfi.TabIndex = 9;
            this.linkUfi.TabStop = true;
            this.linkUfi.Text = "www.servizio-farmaci.example";
            this.linkUfi.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkUfi_LinkClicked);
            // 
            // FormCercaProd
            // 
            this.AcceptButton = this.btnCerca1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(314, 133);
            this.ControlBox = false;
            this.Controls.Add(this.linkUfi);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnChiudi);
            this.Controls.Add(this.btnCerca1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormCercaProd";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Trova il tuo farmaco - Servizio Farmaci - 000-000000";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormCercaProd_Load);
            this.Shown += new System.EventHandler(this.FormCercaProd_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCercaProd_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnPaste;
        private System.Windows.Forms.Button btnCerca1;
        private System.Windows.Forms.Button btnChiudi;
        private System.Windows.Forms.RadioButton radio1;
        private System.Windows.Forms.RadioButton radio2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox txtMinsan;
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.Button btnRm;
        private System.Windows.Forms.LinkLabel linkUfi;
    }
}
