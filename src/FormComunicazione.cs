/*
 * Shows one message in a small always-on-top popup with its sender, subject and text, and can play
 * a sound when the popup appears. A request message shows Yes, No and "no answer" buttons; any
 * other message shows only a close button. Every button goes through one click handler, which
 * stores the chosen answer in the message and flags it for the server. A one-second timer closes
 * the popup once the message is answered elsewhere, by checking either the shared local queue or a
 * TtfClient. The print button lays out a single page with logos, sender, subject and body.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing.Printing;
using System.Media;
using WinCalverex.Properties;

namespace WinCalverex
{
    class FormComunicazione : Form
    {
        /// <summary>
        /// Full path of the wav file chosen in the constructor. An empty string means no sound, and
        /// the Shown handler tests for exactly that.
        /// </summary>
        string path_suono;
        /// <summary>
        /// The queue is locked in t_Tick before it is searched for this message's local id.
        /// </summary>
        Messaggi commQueue;
        Messaggio msg;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnChiudi;
        private System.Windows.Forms.TextBox lblTxt;
        private System.Windows.Forms.Label lblFromC;
        private System.Windows.Forms.Label lblSubjC;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Label lblSubj;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.Button btnNa;
        private System.Windows.Forms.Button btnPrint;

        int max_wait = 240;

        /// <summary>
        /// This is a WinForms timer, so Tick runs on the UI thread and t_Tick can call Close
        /// directly.
        /// </summary>
        System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();

        PrintDocument printDoc = new PrintDocument();
        PageSettings pgSettings = new PageSettings();
        /// <summary>
        /// Each time the dialog opens it is seeded from this same instance.
        /// </summary>
        PrinterSettings prtSettings = new PrinterSettings();
        PrintDialog print_dialog = new PrintDialog();

        /// <summary>
        /// suono 0 selects novoce.wav and 1 selects voce.wav, both next to the executable; any
        /// other value means silence. The timer starts only after msg and commQueue are assigned,
        /// because t_Tick reads both.
        /// </summary>
        public FormComunicazione(Messaggio msg, int suono, Messaggi commQueue)
        {
            InitializeComponent();
            printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);

            // A request shows the three answer buttons and hides Chiudi, so the popup can only be
            // closed by choosing an answer.
            if (msg.tipo == TipoMessaggio.richiesta)
            {
                this.btnNa.Visible = true;
                this.btnNo.Visible = true;
                this.btnYes.Visible = true;

                btnChiudi.Visible = false;
            }

            // For non_codificato messages the designer placeholder texts stay in place.
            if (msg.tipo != TipoMessaggio.non_codificato)
            {
                this.lblFrom.Text = msg.from;
                this.lblSubj.Text = msg.subj;
            }
            // A '|' in the text marks a line break, so "a|b" shows as two lines.
            lblTxt.Text = msg.txt.Replace("|", Environment.NewLine);
            // Puts the caret at the start so the read-only text does not appear selected.
            lblTxt.SelectionStart = 0;
            lblTxt.SelectionLength = 0;

            switch (suono)
            {
                case 0:
                    path_suono = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\novoce.wav";
                    break;
                case 1:
                    path_suono = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\voce.wav";
                    break;
                default:
                    path_suono = "";
                    break;
            }

            this.msg = msg;
            this.commQueue = commQueue;
            t.Tick +=new EventHandler(t_Tick);
            t.Interval = 1000;
            t.Start();
        }

        /// <summary>
        /// Any exception is swallowed, so a failed check is simply retried on the next tick.
        /// </summary>
        private void t_Tick(object sender, EventArgs e)
        {
            try
            {
                if(Program.Conf.modalita == 0)
                {
                    lock(commQueue)
                    {
                        Messaggio tmp = commQueue.by_id_local(msg.id_msg_locale);

                        // A copy that is missing (null) or still non_inviata leaves the popup
                        // open.
                        if (tmp != null && tmp.risposta != RispostaMessaggio.non_inviata) Close();
                    }
                }
                else
                {
                    // A new client is created on every tick, which is once per second while the
                    // popup is open.
                    TtfClient ttf = new TtfClient(Program.Conf.indirizzo_server_ttf_locale, Program.Conf.porta_server_ttf_locale );

                    if (ttf.controlla_validita_messaggio(msg.id_msg_locale))
                    {
                        Close();
                    }
                }
                              
            }
            catch
            {
            }
        }

        /// <summary>
        /// SoundPlayer.Play plays asynchronously, so showing the popup is not delayed. A missing or
        /// unreadable file is ignored, and the popup is still brought to the front.
        /// </summary>
        private void FormChiediConferma_Shown(object sender, EventArgs e)
        {
            //QUI SUONA LA CAMPANA
            try
            {
                if (path_suono != "")
                {
                    SoundPlayer snd = new SoundPlayer(path_suono);
                    snd.Play();
                }
            }
            catch
            {
            }

            Activate();
            this.Focus();
        }

        /// <summary>
        /// Shared by all four buttons. The Tag string is parsed into RispostaMessaggio: Chiudi and
        /// Non rispondo carry "0", Si "1" and No "2". A non_codificato message closes without
        /// recording anything.
        /// </summary>
        private void btnChiudi_Click(object sender, EventArgs e)
        {
            if (msg.tipo != TipoMessaggio.non_codificato) 
            {
                string btn = (string) ((Button) sender).Tag;

                msg.risposta = (RispostaMessaggio)int.Parse( btn );
                msg.risposta_da_inviare_al_server = true;
            }

            Close();
        }

        /// <summary>
        /// The first attempt uses the extended print dialog. A failure around the dialog falls back
        /// to the older style, while a failure inside Print only shows "Impossibile stampare".
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                print_dialog.PrinterSettings = prtSettings;
                print_dialog.UseEXDialog = true;

                // Call the ShowDialog method. This shows the dialog
                // box to the user. The user can set the printer
                // settings and click Print to save them.
                if (print_dialog.ShowDialog() == DialogResult.OK)
                {
                    // The user clicked Print so set the PrinterSettings
                    // and call the Print method to print the document.
                    printDoc.PrinterSettings = print_dialog.PrinterSettings;
                    try
                    {
                        printDoc.Print();
                    }
                    catch
                    {
                        MessageBox.Show("Impossibile stampare");
                    }
                }
            }
            catch
            {
                // The fallback repeats the same steps with UseEXDialog off. If this also throws,
                // the user is told to contact support.
                try
                {
                    print_dialog.PrinterSettings = prtSettings;
                    print_dialog.UseEXDialog = false;

                    // Call the ShowDialog method. This shows the dialog
                    // box to the user. The user can set the printer
                    // settings and click Print to save them.
                    if (print_dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The user clicked Print so set the PrinterSettings
                        // and call the Print method to print the document.
                        printDoc.PrinterSettings = print_dialog.PrinterSettings;
                        try
                        {
                            printDoc.Print();
                        }
                        catch
                        {
                            MessageBox.Show("Impossibile stampare");
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("Impossibile stampare contattare l'assistenza");
                }
            }
        }

        /// <summary>
        /// Lays out a single page; HasMorePages is never set. The left margin is the hard margin
        /// plus the height of the bold title, and the title sits 35 units to the right of the logo.
        /// </summary>
        void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            Font fnt = new Font("Arial", 16);
            Font fnt_bold = new Font("Arial", 16, System.Drawing.FontStyle.Bold);

            Font bold_small_fnt = new Font("Arial", 11, System.Drawing.FontStyle.Bold);
            Font norm_small_fnt = new Font("Arial", 11, System.Drawing.FontStyle.Regular);
            
            SizeF tmp;
            PointF tmp1;
            float leftMargin, topMargin;
            float cur_y = 0;
            float cur_x = 0;
            
            leftMargin = e.PageSettings.HardMarginX;
            topMargin = e.PageSettings.HardMarginY;

            tmp = e.Graphics.MeasureString("Servizio Trova il tuo farmaco", fnt_bold);
            leftMargin += tmp.Height;
            cur_y += topMargin;

            cur_x += leftMargin;

            e.Graphics.DrawImage(Resources.logo_100, new PointF(leftMargin, topMargin + 5));

            e.Graphics.DrawString("Servizio Trova il tuo farmaco", fnt_bold, Brushes.Black, new PointF(leftMargin + 35, topMargin + 5));
            cur_y += tmp.Height;
            // Below the header the gap is the title height, plus one line of regular 16pt text,
            // plus 20.
            cur_y += e.Graphics.MeasureString("S", fnt).Height;

            cur_y += 20;

            tmp1 = stampa_campo("Mittente:", lblFrom.Text, e, bold_small_fnt, norm_small_fnt, leftMargin, cur_x, cur_y);
            cur_y = tmp1.Y;

            cur_x = leftMargin;

            // The second image goes at the top margin, positioned horizontally at the width of 32
            // 'M' characters in the small font, independently of cur_y.
            e.Graphics.DrawImage(Resources.trovafarmaco600, new PointF(e.Graphics.MeasureString("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM", norm_small_fnt).Width, topMargin));

            tmp1 = stampa_campo("Oggetto:", lblSubj.Text, e, bold_small_fnt, norm_small_fnt, leftMargin, cur_x, cur_y);
            cur_y = tmp1.Y;
            cur_x = leftMargin;

            // After a 50-unit gap comes a 2-wide rule with 3 units of space on each side.
            cur_y += 50;
                        
            cur_y += 3;
            using (Pen pen = new Pen(Brushes.Black, 2f))
            {
                e.Graphics.DrawLine(pen, new PointF(leftMargin, cur_y), new PointF(e.MarginBounds.Width+10, cur_y));
            }
            cur_y += 3;
            
            // Drawing into a rectangle wraps the body and clips it to the remaining margin area,
            // so long text is cut off rather than continued on a new page.
            e.Graphics.DrawString(lblTxt.Text, norm_small_fnt, Brushes.Black, new RectangleF(new PointF(leftMargin, cur_y), new SizeF(e.MarginBounds.Width - leftMargin, e.MarginBounds.Height - cur_y)));
            
            tmp = e.Graphics.MeasureString("www.farmaco-servizio.example", bold_small_fnt);

            // The footer is centred horizontally and drawn one text height below the bottom
            // margin.
            e.Graphics.DrawString("www.farmaco-servizio.example", bold_small_fnt, Brushes.Black, new PointF(e.PageBounds.Width/2 - tmp.Width/2, e.MarginBounds.Bottom + tmp.Height));

            // i font di ogni pagina si rilasciano
            fnt.Dispose();
            fnt_bold.Dispose();
            bold_small_fnt.Dispose();
            norm_small_fnt.Dispose();
        }

        /// <summary>
        /// Draws the label in fnt_norm at leftMargin and the value in fnt_bold just after the
        /// label's width. It returns the x after the value and the y advanced by the value's
        /// height. Callers pass cur_x equal to leftMargin, so the label and the value line up; for
        /// example, a label 60 wide puts the value at leftMargin+60.
        /// </summary>
        PointF stampa_campo(String descrizione, String valore, PrintPageEventArgs e, Font fnt_bold, Font fnt_norm, float leftMargin, float cur_x, float cur_y)
        {
            SizeF tmp = e.Graphics.MeasureString(descrizione, fnt_norm);

            e.Graphics.DrawString(descrizione, fnt_norm, Brushes.Black, new PointF(leftMargin, cur_y));
            cur_x += tmp.Width;

            tmp = e.Graphics.MeasureString(valore, fnt_bold);

            e.Graphics.DrawString(valore, fnt_bold, Brushes.Black, new PointF(cur_x, cur_y));
            cur_x += tmp.Width;
            cur_y += tmp.Height;

            return new PointF(cur_x, cur_y);
        }

        private void FormComunicazione_Load(object sender, EventArgs e)
        {
            // With labels 13 high the form becomes 221 high. It is then placed in the bottom-right
            // corner of the primary screen's working area.
            this.Height = 17*lblFrom.Height;

            this.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Width - this.Size.Width, Screen.PrimaryScreen.WorkingArea.Height - this.Size.Height);
            TopMost = true;
            Activate();
        }

        private void FormComunicazione_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping the timer here keeps further ticks from calling Close on a popup that is
            // already closing.
            t.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Tag strings set on the buttons are the answer codes that btnChiudi_Click parses.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormComunicazione));
            this.btnChiudi = new System.Windows.Forms.Button();
            this.lblTxt = new System.Windows.Forms.TextBox();
            this.lblFromC = new System.Windows.Forms.Label();
            this.lblSubjC = new System.Windows.Forms.Label();
            this.lblFrom = new System.Windows.Forms.Label();
            this.lblSubj = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.btnNa = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnChiudi
            // 
            this.btnChiudi.Location = new System.Drawing.Point(287, 168);
            this.btnChiudi.Name = "btnChiudi";
            this.btnChiudi.Size = new System.Drawing.Size(75, 23);
            this.btnChiudi.TabIndex = 3;
            this.btnChiudi.Tag = "0";
            this.btnChiudi.Text = "Chiudi";
            this.btnChiudi.UseVisualStyleBackColor = true;
            this.btnChiudi.Click += new System.EventHandler(this.btnChiudi_Click);
            // 
            // lblTxt
            // 
            this.lblTxt.Location = new System.Drawing.Point(11, 41);
            this.lblTxt.Multiline = true;
            this.lblTxt.Name = "lblTxt";
            this.lblTxt.ReadOnly = true;
            this.lblTxt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.lblTxt.Size = new System.Drawing.Size(350, 121);
            this.lblTxt.TabIndex = 1;
            // 
            // lblFromC
            // 
            this.lblFromC.AutoSize = true;
            this.lblFromC.Location = new System.Drawing.Point(12, 9);
            this.lblFromC.Name = "lblFromC";
            this.lblFromC.Size = new System.Drawing.Size(48, 13);
            this.lblFromC.TabIndex = 4;
            this.lblFromC.Text = "Mittente:";
            // 
            // lblSubjC
            // 
            this.lblSubjC.AutoSize = true;
            this.lblSubjC.Location = new System.Drawing.Point(12, 25);
            this.lblSubjC.Name = "lblSubjC";
            this.lblSubjC.Size = new System.Drawing.Size(48, 13);
            this.lblSubjC.TabIndex = 5;
            this.lblSubjC.Text = "Oggetto:";
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFrom.Location = new System.Drawing.Point(66, 9);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(185, 13);
            this.lblFrom.TabIndex = 6;
            this.lblFrom.Text = "Consorzio Esempio";
            // 
            // lblSubj
            // 
            this.lblSubj.AutoSize = true;
            this.lblSubj.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubj.Location = new System.Drawing.Point(66, 25);
            this.lblSubj.Name = "lblSubj";
            this.lblSubj.Size = new System.Drawing.Size(155, 13);
            this.lblSubj.TabIndex = 7;
            this.lblSubj.Text = "Comunicazione importante";
            // 
            // btnYes
            // 
            this.btnYes.Location = new System.Drawing.Point(11, 168);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 23);
            this.btnYes.TabIndex = 8;
            this.btnYes.Tag = "1";
            this.btnYes.Text = "Si";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Visible = false;
            this.btnYes.Click += new System.EventHandler(this.btnChiudi_Click);
            // 
            // btnNo
            // 
            this.btnNo.Location = new System.Drawing.Point(92, 168);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(75, 23);
            this.btnNo.TabIndex = 9;
            this.btnNo.Tag = "2";
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = true;
            this.btnNo.Visible = false;
            this.btnNo.Click += new System.EventHandler(this.btnChiudi_Click);
            // 
            // btnNa
            // 
            this.btnNa.Location = new System.Drawing.Point(258, 168);
            this.btnNa.Name = "btnNa";
            this.btnNa.Size = new System.Drawing.Size(103, 23);
            this.btnNa.TabIndex = 10;
            this.btnNa.Tag = "0";
            this.btnNa.Text = "Non rispondo";
            this.btnNa.UseVisualStyleBackColor = true;
            this.btnNa.Visible = false;
            this.btnNa.Click += new System.EventHandler(this.btnChiudi_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Image = Resources.print;
            this.btnPrint.Location = new System.Drawing.Point(332, 9);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(30, 29);
            this.btnPrint.TabIndex = 11;
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // FormComunicazione
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 203);
            this.ControlBox = false;
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnNa);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.lblSubj);
            this.Controls.Add(this.lblFrom);
            this.Controls.Add(this.lblSubjC);
            this.Controls.Add(this.lblFromC);
            this.Controls.Add(this.lblTxt);
            this.Controls.Add(this.btnChiudi);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormComunicazione";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Comunicazione - Trova il tuo farmaco";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormComunicazione_Load);
            this.Shown += new System.EventHandler(this.FormChiediConferma_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormComunicazione_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
