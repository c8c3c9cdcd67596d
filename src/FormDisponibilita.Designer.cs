namespace WinCalverex
{
    partial class FormDisponibilita
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDisponibilita));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblTrovateTotali = new System.Windows.Forms.Label();
            this.lblSu = new System.Windows.Forms.Label();
            this.lblTotali = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblTrovate = new System.Windows.Forms.Label();
            this.lblDescrTrovate = new System.Windows.Forms.Label();
            this.lblInterrogate = new System.Windows.Forms.Label();
            this.lblDescrInterrogate = new System.Windows.Forms.Label();
            this.lblQty = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblProdotto = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.barLeggi = new System.Windows.Forms.ToolStripProgressBar();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colOp = new System.Windows.Forms.DataGridViewImageColumn();
            this.colFarm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colProv = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStato = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDist = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnChiudi = new System.Windows.Forms.Button();
            this.btnRichiesta = new System.Windows.Forms.Button();
            this.lblWait = new System.Windows.Forms.Label();
            this.btnPrint = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.lblTrovateTotali);
            this.groupBox1.Controls.Add(this.lblSu);
            this.groupBox1.Controls.Add(this.lblTotali);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lblTrovate);
            this.groupBox1.Controls.Add(this.lblDescrTrovate);
            this.groupBox1.Controls.Add(this.lblInterrogate);
            this.groupBox1.Controls.Add(this.lblDescrInterrogate);
            this.groupBox1.Controls.Add(this.lblQty);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblProdotto);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(670, 67);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Prodotto";
            // 
            // lblTrovateTotali
            // 
            this.lblTrovateTotali.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTrovateTotali.AutoSize = true;
            this.lblTrovateTotali.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblTrovateTotali.Location = new System.Drawing.Point(635, 39);
            this.lblTrovateTotali.Name = "lblTrovateTotali";
            this.lblTrovateTotali.Size = new System.Drawing.Size(28, 13);
            this.lblTrovateTotali.TabIndex = 11;
            this.lblTrovateTotali.Text = "100";
            // 
            // lblSu
            // 
            this.lblSu.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSu.AutoSize = true;
            this.lblSu.Location = new System.Drawing.Point(611, 39);
            this.lblSu.Name = "lblSu";
            this.lblSu.Size = new System.Drawing.Size(18, 13);
            this.lblSu.TabIndex = 10;
            this.lblSu.Text = "su";
            // 
            // lblTotali
            // 
            this.lblTotali.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTotali.AutoSize = true;
            this.lblTotali.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblTotali.Location = new System.Drawing.Point(635, 16);
            this.lblTotali.Name = "lblTotali";
            this.lblTotali.Size = new System.Drawing.Size(28, 13);
            this.lblTotali.TabIndex = 9;
            this.lblTotali.Text = "100";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(611, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(18, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "su";
            // 
            // lblTrovate
            // 
            this.lblTrovate.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTrovate.AutoSize = true;
            this.lblTrovate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblTrovate.Location = new System.Drawing.Point(577, 39);
            this.lblTrovate.Name = "lblTrovate";
            this.lblTrovate.Size = new System.Drawing.Size(28, 13);
            this.lblTrovate.TabIndex = 7;
            this.lblTrovate.Text = "100";
            // 
            // lblDescrTrovate
            // 
            this.lblDescrTrovate.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescrTrovate.AutoSize = true;
            this.lblDescrTrovate.Location = new System.Drawing.Point(465, 39);
            this.lblDescrTrovate.Name = "lblDescrTrovate";
            this.lblDescrTrovate.Size = new System.Drawing.Size(110, 13);
            this.lblDescrTrovate.TabIndex = 6;
            this.lblDescrTrovate.Text = "Farmacie visualizzate:";
            // 
            // lblInterrogate
            // 
            this.lblInterrogate.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInterrogate.AutoSize = true;
            this.lblInterrogate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblInterrogate.Location = new System.Drawing.Point(577, 16);
            this.lblInterrogate.Name = "lblInterrogate";
            this.lblInterrogate.Size = new System.Drawing.Size(28, 13);
            this.lblInterrogate.TabIndex = 5;
            this.lblInterrogate.Text = "100";
            // 
            // lblDescrInterrogate
            // 
            this.lblDescrInterrogate.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescrInterrogate.AutoSize = true;
            this.lblDescrInterrogate.Location = new System.Drawing.Point(465, 16);
            this.lblDescrInterrogate.Name = "lblDescrInterrogate";
            this.lblDescrInterrogate.Size = new System.Drawing.Size(106, 13);
            this.lblDescrInterrogate.TabIndex = 4;
            this.lblDescrInterrogate.Text = "Farmacie interrogate:";
            // 
            // lblQty
            // 
            this.lblQty.AutoSize = true;
            this.lblQty.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblQty.Location = new System.Drawing.Point(107, 39);
            this.lblQty.Name = "lblQty";
            this.lblQty.Size = new System.Drawing.Size(14, 13);
            this.lblQty.TabIndex = 3;
            this.lblQty.Text = "2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Quantita\' richiesta:";
            // 
            // lblProdotto
            // 
            this.lblProdotto.AutoSize = true;
            this.lblProdotto.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblProdotto.Location = new System.Drawing.Point(107, 16);
            this.lblProdotto.Name = "lblProdotto";
            this.lblProdotto.Size = new System.Drawing.Size(217, 13);
            this.lblProdotto.TabIndex = 1;
            this.lblProdotto.Text = "123456789012345678901234567890";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Prodotto richiesto:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.barLeggi});
            this.statusStrip1.Location = new System.Drawing.Point(0, 462);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(678, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // barLeggi
            // 
            this.barLeggi.Name = "barLeggi";
            this.barLeggi.Size = new System.Drawing.Size(100, 16);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colOp,
            this.colFarm,
            this.colTel,
            this.colProv,
            this.colStato,
            this.colDist});
            this.dataGridView1.Location = new System.Drawing.Point(3, 75);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(670, 355);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseLeave);
            this.dataGridView1.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseEnter);
            this.dataGridView1.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
            // 
            // colOp
            // 
            this.colOp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colOp.HeaderText = "";
            this.colOp.Name = "colOp";
            this.colOp.ReadOnly = true;
            this.colOp.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colOp.Width = 5;
            // 
            // colFarm
            // 
            this.colFarm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colFarm.HeaderText = "Farmacia";
            this.colFarm.Name = "colFarm";
            this.colFarm.ReadOnly = true;
            this.colFarm.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colTel
            // 
            this.colTel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colTel.HeaderText = "Telefono";
            this.colTel.Name = "colTel";
            this.colTel.ReadOnly = true;
            this.colTel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colTel.Width = 55;
            // 
            // colProv
            // 
            this.colProv.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colProv.HeaderText = "Provincia";
            this.colProv.Name = "colProv";
            this.colProv.ReadOnly = true;
            this.colProv.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colProv.Width = 57;
            // 
            // colStato
            // 
            this.colStato.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colStato.HeaderText = "Stato richiesta";
            this.colStato.Name = "colStato";
            this.colStato.ReadOnly = true;
            this.colStato.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colStato.Width = 80;
            // 
            // colDist
            // 
            this.colDist.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colDist.HeaderText = "Distanza (km)";
            this.colDist.Name = "colDist";
            this.colDist.ReadOnly = true;
            this.colDist.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colDist.Width = 77;
            // 
            // btnChiudi
            // 
            this.btnChiudi.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChiudi.Location = new System.Drawing.Point(591, 436);
            this.btnChiudi.Name = "btnChiudi";
            this.btnChiudi.Size = new System.Drawing.Size(75, 23);
            this.btnChiudi.TabIndex = 3;
            this.btnChiudi.Text = "Chiudi";
            this.btnChiudi.UseVisualStyleBackColor = true;
            this.btnChiudi.Click += new System.EventHandler(this.btnChiudi_Click);
            // 
            // btnRichiesta
            // 
            this.btnRichiesta.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRichiesta.Enabled = false;
            this.btnRichiesta.Location = new System.Drawing.Point(492, 436);
            this.btnRichiesta.Name = "btnRichiesta";
            this.btnRichiesta.Size = new System.Drawing.Size(93, 23);
            this.btnRichiesta.TabIndex = 4;
            this.btnRichiesta.Text = "Chiedi conferma";
            this.btnRichiesta.UseVisualStyleBackColor = true;
            this.btnRichiesta.Click += new System.EventHandler(this.btnRichiesta_Click);
            // 
            // lblWait
            // 
            this.lblWait.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblWait.AutoSize = true;
            this.lblWait.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblWait.Location = new System.Drawing.Point(12, 441);
            this.lblWait.Name = "lblWait";
            this.lblWait.Size = new System.Drawing.Size(85, 13);
            this.lblWait.TabIndex = 9;
            this.lblWait.Text = "Attesa risposte...";
            this.lblWait.Visible = false;
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Location = new System.Drawing.Point(393, 436);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(93, 23);
            this.btnPrint.TabIndex = 10;
            this.btnPrint.Text = "Stampa";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // FormDisponibilita
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(678, 484);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.btnRichiesta);
            this.Controls.Add(this.btnChiudi);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.Name = "FormDisponibilita";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cerca prodotto";
            this.Load += new System.EventHandler(this.FormDisponibilita_Load);
            this.Shown += new System.EventHandler(this.FormDisponibilita_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDisponibilita_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblTrovate;
        private System.Windows.Forms.Label lblDescrTrovate;
        private System.Windows.Forms.Label lblInterrogate;
        private System.Windows.Forms.Label lblDescrInterrogate;
        private System.Windows.Forms.Label lblQty;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblProdotto;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.ToolStripProgressBar barLeggi;
        private System.Windows.Forms.Button btnChiudi;
        private System.Windows.Forms.DataGridViewImageColumn colOp;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFarm;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colProv;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStato;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDist;
        public System.Windows.Forms.Button btnRichiesta;
        private System.Windows.Forms.Label lblWait;
        private System.Windows.Forms.Label lblTrovateTotali;
        private System.Windows.Forms.Label lblSu;
        private System.Windows.Forms.Label lblTotali;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.Button btnPrint;

    }
}
