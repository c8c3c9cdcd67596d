/*
 * Shows the pharmacies that reported the product and lets the user pick up to ten of them for a
 * confirmation request. The constructor fills the header labels, and Shown then reads one reply
 * per pharmacy from conn, sorts them into lst_dati and builds the grid. Grid row indices and
 * lst_dati indices stay aligned until nascondi hides unselected rows, after which rows align with
 * lst_request instead. A click on "Chiedi conferma" hands lst_request to a ChiediProdotto run on a
 * background thread, and the internal methods refresh the labels, timer and status cells. The
 * print handler draws a one-page summary of the search.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using UFI;
using UFI.WIN;
using System.Threading;
using WinCalverex.Properties;
using System.Drawing.Printing;

namespace WinCalverex
{
    public partial class FormDisponibilita : Form
    {
        private string descrizione;
        private string primario;
        /// <summary>
        /// Number of pharmacies queried; shown in lblInterrogate until refreshNum replaces it with
        /// the number of requests sent.
        /// </summary>
        private int nfarmacie_interrogate;
        /// <summary>
        /// Number of replies Shown reads from conn; it is also the progress bar maximum, so one
        /// increment per reply fills it exactly.
        /// </summary>
        private int nfarmacie_trovate;
        private string provincia;
        private string codmag;

        /// <summary>
        /// Connection whose replies Shown reads; this form closes it after the last reply or on the
        /// first read or parse error.
        /// </summary>
        public win_ufi conn;
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Replies in the order set by DatiCercaComparer; the click handler maps a grid row to an
        /// entry by using the same index.
        /// </summary>
        private List<dati_cerca> lst_dati;
        /// <summary>
        /// Pharmacies ticked by the user, capped at 10 by the click handler; after nascondi the
        /// visible rows follow its order.
        /// </summary>
        private List<dati_cerca> lst_request = new List<dati_cerca>();
        /// <summary>
        /// Created once and reused, so its PrintPage handler is attached only once, in the
        /// constructor.
        /// </summary>
        private PrintDocument printDoc = new PrintDocument();
        private PageSettings pgSettings = new PageSettings();
        private PrinterSettings prtSettings = new PrinterSettings();
        private PrintDialog print_dialog = new PrintDialog ();
        private int pezzi;
        /// <summary>
        /// Seconds since refreshNum started the timer.
        /// </summary>
        private int timer_val;
        /// <summary>
        /// Request in progress; null until the first "Chiedi conferma" click, and btnChiudi checks
        /// it for pending requests.
        /// </summary>
        ChiediProdotto cp;

        /// <summary>
        /// Cursor in use before the pointer entered a clickable cell, restored when it leaves.
        /// </summary>
        private Cursor lastCur;
        /// <summary>
        /// Background thread running cp.chiedi; FormClosing aborts it if it exists.
        /// </summary>
        private Thread t;

        public FormDisponibilita(string descrizione, string primario, int nfarmacie_interrogate, int nfarmacie_trovate,
            win_ufi conn, string provincia, string codmag, int pezzi, int n_farmtrovate, int n_farmtotale)
        {
            this.pezzi = pezzi;
            this.conn = conn;
            this.nfarmacie_interrogate = nfarmacie_interrogate;
            this.nfarmacie_trovate = nfarmacie_trovate;
            this.primario = primario;
            this.descrizione = descrizione;
            this.provincia = provincia;
            this.codmag = codmag;
            InitializeComponent();
            barLeggi.Maximum = nfarmacie_trovate;
            barLeggi.Value = 0;

            lblInterrogate.Text = nfarmacie_interrogate.ToString();
            lblProdotto.Text = descrizione;
            lblQty.Text = pezzi.ToString();
            lblTrovate.Text = nfarmacie_trovate.ToString();

            lblTotali.Text = n_farmtotale.ToString();
            lblTrovateTotali.Text = n_farmtrovate.ToString();

            // When both found counts match, the "su <total>" part is redundant, so it is hidden
            // and the caption drops the word "visualizzate".
            if (n_farmtrovate == nfarmacie_trovate)
            {
                lblSu.Visible = false;
                lblTrovateTotali.Visible = false;
                lblDescrTrovate.Text = "Farmacie trovate:";
            }
            printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
        }

        /// <summary>
        /// Runs after the window first appears, so the progress bar is visible while replies are
        /// read on the UI thread; any failure closes the connection, shows an error and closes the
        /// form without building the grid.
        /// </summary>
        private void FormDisponibilita_Shown(object sender, EventArgs e)
        {
            //starts cycle to receive farmacies with product available
            lst_dati = new List<dati_cerca>();
            for (int i = 0; i < nfarmacie_trovate; i++)
            {

                // Each call is expected to fill conn.Par with one pharmacy reply: 0, 1, 3, 4 and 5
                // are kept as text, 2 must be an integer and 6 a decimal.
                try { conn.ReadCommand(); }
                catch { conn.ConClose(); MessageBox.Show("Errore di comunicazione con il server", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error); this.Close(); return; }
                barLeggi.Value++;
                this.Refresh();
                // Lets the form repaint and take input between blocking reads.
                Application.DoEvents();
                int km;
                if (!int.TryParse(util.bytearray_to_string(conn.Par[2]), out km))
                {
                    conn.ConClose(); MessageBox.Show("Errore di comunicazione con il server", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close(); return;
                }
                double distanza;
                // The server sends '.' as the decimal mark; it is swapped for the current
                // culture's separator, so "2.5" parses as 2.5 under an Italian culture too.
                if (!double.TryParse(util.bytearray_to_string(conn.Par[6]).Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator), out distanza))
                {
                    conn.ConClose(); MessageBox.Show("Errore di comunicazione con il server", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close(); return;
                }
                lst_dati.Add(new dati_cerca(util.bytearray_to_string(conn.Par[0]), util.bytearray_to_string(conn.Par[1]),
                    km, util.bytearray_to_string(conn.Par[3]), util.bytearray_to_string(conn.Par[4]),
                    util.bytearray_to_string(conn.Par[5]), distanza,provincia,codmag));

            }
            conn.ConClose();
            DatiCercaComparer dcc = new DatiCercaComparer();
            // Sorting must happen before carica_tabella, because from here on a grid row index is
            // also an index into lst_dati.
            lst_dati.Sort(dcc);
            carica_tabella(lst_dati);
            barLeggi.Visible = false;
        }

        /// <summary>
        /// Builds one row per entry in list order, filling cells in the designer's column order:
        /// marker image, name, phone, province, status, distance. All rows are added in one
        /// AddRange at the end.
        /// </summary>
        private void carica_tabella(List<dati_cerca> lst)
        {
            int i = 0;
            DataGridViewImageCell dgvOpImageCell;
            DataGridViewTextBoxCell dgvOpNomeCell;
            DataGridViewTextBoxCell dgvOpTelefono;
            DataGridViewTextBoxCell dgvOpProv;
            DataGridViewTextBoxCell dgvOpStato;
            DataGridViewTextBoxCell dgvOpKm;
            List<DataGridViewRow> dgvOpRow = new List<DataGridViewRow>();
            DataGridViewRow dgvOpNewRow;

            foreach (dati_cerca dc in lst)
            {
                i++;
                dgvOpNewRow = new DataGridViewRow();
                dgvOpImageCell = new DataGridViewImageCell();
                dgvOpImageCell.Value = new Bitmap(1, 1);

                dgvOpNomeCell = new DataGridViewTextBoxCell();
                // Pharmacies whose stesso_codmag isn't "1" stay anonymous: the third entry shows
                // as "Farmacia 3" and its phone is left blank.
                dgvOpNomeCell.Value = (dc.stesso_codmag == "1" ? dc.nome : "Farmacia " + i.ToString());

                dgvOpTelefono = new DataGridViewTextBoxCell();
                dgvOpTelefono.Value = (dc.stesso_codmag == "1" ? dc.telefono : "");

                dgvOpProv = new DataGridViewTextBoxCell();
                dgvOpProv.Value = dc.prov;
                dgvOpProv.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                dgvOpStato = new DataGridViewTextBoxCell();
                dgvOpStato.Value = "Presente in farmacia";

                dgvOpKm = new DataGridViewTextBoxCell();
                // A distance of 0 shows as blank; otherwise one decimal, so 3.46 shows as "3.5" in
                // the current culture.
                dgvOpKm.Value = (dc.distanza == 0 ? "" : dc.distanza.ToString("0.0"));
                dgvOpKm.Style.Alignment = DataGridViewContentAlignment.MiddleRight;

                //aggiungo le celle alla riga
                dgvOpNewRow.Cells.Add(dgvOpImageCell);
                dgvOpNewRow.Cells.Add(dgvOpNomeCell);
                dgvOpNewRow.Cells.Add(dgvOpTelefono);
                dgvOpNewRow.Cells.Add(dgvOpProv);
                dgvOpNewRow.Cells.Add(dgvOpStato);
                dgvOpNewRow.Cells.Add(dgvOpKm);

                // i is 1-based, so the 2nd, 4th and later even rows get the Azure background.
                if (i % 2 == 0)
                {
                    dgvOpNewRow.DefaultCellStyle.BackColor = Color.Azure;
                }
                dgvOpRow.Add(dgvOpNewRow);
                Application.DoEvents();
            }
            dataGridView1.Rows.AddRange(dgvOpRow.ToArray());
        }

        /// <summary>
        /// Asks for confirmation only when a request object exists and still has pending replies;
        /// answering No keeps the form open, Yes cancels them before closing.
        /// </summary>
        private void btnChiudi_Click(object sender, EventArgs e)
        {
            if (cp != null)
            {
                if (cp.attese > 0)
                {
                    if (MessageBox.Show("Le richieste pendenti saranno annullate!\nVuoi veramente uscire?", "Attenzione",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return;
                    cp.annulla_richieste();
                }
            }
            this.Close();
        }

        /// <summary>
        /// Columns 0 and 1 are the clickable ones that toggle selection, so only they show the hand
        /// cursor.
        /// </summary>
        private void dgv_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            WaitCursor.Wait();
            if (e.ColumnIndex == 0 || e.ColumnIndex == 1)
            {
                // Saves the cursor only when it isn't already the hand, so moving between the two
                // columns doesn't overwrite the saved cursor with the hand.
                if (this.Cursor != Cursors.Hand)
                    lastCur = this.Cursor;

                this.Cursor = Cursors.Hand;
            }
        }

        private void dgv_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            WaitCursor.Wait();
            if (e.ColumnIndex == 0 || e.ColumnIndex == 1)
            {
                this.Cursor = lastCur; 
            }
        }

        /// <summary>
        /// Left clicks on the marker or name cell toggle a pharmacy in lst_request and set the
        /// marker image; the request button is enabled while at least one is selected.
        /// </summary>
        private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            WaitCursor.Wait();
            if (e.Button != MouseButtons.Left) return; 

            if (e.ColumnIndex == 0 || e.ColumnIndex == 1)
            {
                // Header clicks arrive with RowIndex -1 and are ignored.
                if (e.RowIndex >= 0)
                {
                    DataGridViewRow r = dataGridView1.Rows[e.RowIndex];
                    // Uses the row index as an index into lst_dati, which matches only while the
                    // grid still holds every row in sorted order.
                    if (!lst_request.Contains(lst_dati[e.RowIndex]))
                    {
                        // An eleventh selection is refused with a warning; deselecting one frees a
                        // slot.
                        if (lst_request.Count < 10)
                        {
                            btnRichiesta.Enabled = true;
                            lst_request.Add(lst_dati[e.RowIndex]);
                            r.Cells[0].Value = Resources.record;
                        }
                        else
                        {
                            MessageBox.Show("Possono essere selezionati non piu' di 10 farmacie", "Attenzione", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        // Deselecting puts back the 1x1 placeholder bitmap, which looks like an
                        // empty cell.
                        lst_request.Remove(lst_dati[e.RowIndex]);
                        r.Cells[0].Value = new System.Drawing.Bitmap(1, 1);
                        if (lst_request.Count == 0)
                            btnRichiesta.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes into the name column (cell 1), replacing the pharmacy name or "Farmacia n" text.
        /// </summary>
        internal void richiesto(int num)
        {
            dataGridView1.Rows[num].Cells[1].Value = "Richiesto";
        }
        internal void trovato(int num)
        {
            dataGridView1.Rows[num].Cells[1].Value = "Farmacia TROVATA!";
        }
        internal void non_trovato(int num)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        internal void errore(int num)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Disables the button so a second request can't start while one runs, then runs cp.chiedi
        /// on a background thread; IsBackground keeps the thread from holding the process open
        /// after the UI closes.
        /// </summary>
        private void btnRichiesta_Click(object sender, EventArgs e)
        {
            //makes a request for the product to the farmacies
            btnRichiesta.Enabled = false;
            lblWait.Visible = true;
            cp = new ChiediProdotto(this, lst_request, primario, pezzi);
            t = new Thread(new ThreadStart(cp.chiedi));
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Keeps only the rows for the pharmacies in lst_dc. Example: lst_dati A,B,C,D and lst_dc
        /// C,A; lst_dc is sorted to A,C, rows B and D are removed, and rows 0 and 1 then show A and
        /// C.
        /// </summary>
        internal void nascondi(List<dati_cerca> lst_dc)
        {
            // una nuova richiesta dopo invii tutti falliti trova le righe gia' nascoste: restano come sono
            if (dataGridView1.Rows.Count != lst_dati.Count)
                return;
            // le righe rimaste seguono l'ordine di lst_dati: lst_dc (lst_request) le segue, cosi' la
            // riga i e lst_request[i] sono la stessa farmacia
            lst_dc.Sort((a, b) => lst_dati.IndexOf(a).CompareTo(lst_dati.IndexOf(b)));
            List<DataGridViewRow> removerows = new List<DataGridViewRow>();
            // Rows are collected first and removed afterwards, so the scan's indices still match
            // lst_dati, since no other row has been removed yet.
            for (int i = 0; i < lst_dati.Count; i++)
            {
                if (!lst_dc.Contains(lst_dati[i]))
                    removerows.Add(dataGridView1.Rows[i]);
            }
            for (int i = 0; i < removerows.Count; i++)
                dataGridView1.Rows.Remove(removerows[i]);
        }

        /// <summary>
        /// Turns the header into a request counter and starts the elapsed-time display shown in
        /// lblWait.
        /// </summary>
        internal void refreshNum(int num)
        {
            lblInterrogate.Text = num.ToString();
            lblDescrInterrogate.Text = "Richieste inviate:";
            lblDescrTrovate.Text = "Attesa risposte";
            lblDescrTrovate.ForeColor = Color.Red;
            lblTrovate.Visible = false;
            timer_val = 0;
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Runs on the UI thread, since this is a Windows Forms timer; 75 seconds shows as "01:15",
        /// and the "00" format widens past 99 minutes.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            timer_val++;
            lblWait.Text = "Tempo trascorso " + (timer_val / 60).ToString("00") + ":" + (timer_val % 60).ToString("00") + " secondi";
        }

        /// <summary>
        /// Overwrites the elapsed-time text; while the timer runs, the next tick replaces it again.
        /// </summary>
        internal void refresh_timer(string testo)
        {
            lblWait.Text = testo;
        }

        /// <summary>
        /// Re-enables a new request and hides the wait text; lst_request keeps its entries, so the
        /// same selection can be sent again.
        /// </summary>
        internal void return_error()
        {
            btnRichiesta.Enabled = true;
            lblWait.Visible = false;
        }

        /// <summary>
        /// Ends the request state: stops the timer and hides the counters, while lblWait keeps its
        /// last text.
        /// </summary>
        internal void ok_return()
        {
            btnRichiesta.Enabled = false;
            lblDescrInterrogate.Visible = false;
            lblInterrogate.Visible = false;
            lblDescrTrovate.Visible = false;
            timer.Stop();
        }

        /// <summary>
        /// Sets the status text and colour of row i and fills in name, phone and province from
        /// lst_request[i], so pharmacies shown anonymously by carica_tabella show their real
        /// details at this point.
        /// </summary>
        internal void imposta_stato(int i, string p, Color c)
        {
            dataGridView1.Rows[i].Cells[4].Value = p;
            // i indexes both the grid rows and lst_request: nascondi, called before the first
            // status, leaves the visible rows aligned with the request list.
            dataGridView1.Rows[i].Cells[3].Value = lst_request[i].prov;
            dataGridView1.Rows[i].Cells[2].Value = lst_request[i].telefono;
            dataGridView1.Rows[i].Cells[1].Value = lst_request[i].nome;
            dataGridView1.Rows[i].Cells[4].Style.ForeColor = c;
        }

        /// <summary>
        /// Saves position and size under the same key that Load reads back.
        /// </summary>
        private void FormDisponibilita_FormClosing(object sender, FormClosingEventArgs e)
        {
            PosFinestra.SavePos(new LocFinestra(this.Location, this.Size, "ttf_disponibilita"));
            if (t != null)
            {
                try
                {
                    // Any exception from Abort or from the state check is swallowed so that
                    // closing the form goes on.
                    t.Abort();
                    while (t.ThreadState == ThreadState.Running)
                        Application.DoEvents();
                }
                catch { }
            }
        }

        /// <summary>
        /// The dialog and the document share the single prtSettings object, so the printer chosen
        /// stays selected for the next print.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            print_dialog.PrinterSettings = prtSettings;
            print_dialog.UseEXDialog = true;
            if (print_dialog.ShowDialog() == DialogResult.OK)
            {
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

        /// <summary>
        /// Draws one page, since HasMorePages is never set: header fields, then the named
        /// pharmacies until the bottom margin is reached, then the printed count and a centred
        /// footer.
        /// </summary>
        void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            float leftMargin;
            float topMargin;
            SizeF sf;

            Font fnt_title = new Font("Arial", 16);
            Font fnt_title_bold = new Font("Arial", 16, FontStyle.Bold);
            Font fnt_bold = new Font("Arial", 11, FontStyle.Bold);
            Font fnt_normal = new Font("Arial", 11, FontStyle.Regular);


            leftMargin = e.PageSettings.HardMarginX;     //left margin
            topMargin = e.PageSettings.HardMarginY;      //top margin

            //title
            sf = e.Graphics.MeasureString("Servizio Trova il tuo farmaco", fnt_title_bold);

            // Indents the left edge from the hard margin by the title's text height.
            leftMargin += sf.Height;

            float cur_y = topMargin;                         //current vertical position 
            float cur_x = leftMargin;                        //current horizontal position

            e.Graphics.DrawImage(Resources.logo_100, new PointF(leftMargin, topMargin + 5));

            e.Graphics.DrawString("Servizio Trova il tuo farmaco", fnt_title_bold,Brushes.Black,new PointF(leftMargin + 35, topMargin + 5));
            cur_y += sf.Height;

            //descrizione
            float current_y = cur_y;

            SizeF recth = e.Graphics.MeasureString("S", fnt_title);

            cur_y = current_y + recth.Height;
            PointF p = stampa_campo("Prodotto cercato:", lblProdotto.Text, e, fnt_bold, fnt_normal, leftMargin, cur_x, cur_y);
            cur_y = p.Y;
            cur_x = leftMargin;

            // The side image's x position is the width of 32 'M' characters in the normal font,
            // placed to the right of the header fields.
            e.Graphics.DrawImage(Resources.trovafarmaco600, new PointF(e.Graphics.MeasureString("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMMMM", fnt_normal).Width, topMargin));

            //quantita

            p = stampa_campo("Quantita' richiesta:", lblQty.Text, e, fnt_bold, fnt_normal, leftMargin, cur_x, cur_y);
            cur_y = p.Y;
            cur_x = leftMargin;

            //farmacie cercate

            p = stampa_campo("Farmacie Interrogate:", lblInterrogate.Text + "/" + lblTotali.Text, e, fnt_bold, fnt_normal, leftMargin, cur_x, cur_y);
            cur_y = p.Y;
            cur_x = leftMargin;

            //farmacie trovate

            p = stampa_campo("Farmacie Stampate:", " ", e, fnt_bold, fnt_normal, leftMargin, cur_x, cur_y);
            // The count printed here is known only after the list loop, so a blank value is drawn
            // now and its end point kept for drawing "printed/total" later.
            PointF p_fin_farm_stampate = new PointF(p.X, cur_y);
            cur_y = p.Y;
            cur_x = leftMargin;

            //elenco farmacie
            cur_y += 10;
            e.Graphics.DrawString("Farmacie trovate", fnt_title, Brushes.Black, new PointF(leftMargin, cur_y));
            float current_y_t = cur_y;
            SizeF recth_t = e.Graphics.MeasureString("Farmacie trovate:", fnt_title);

            cur_y = current_y_t + recth_t.Height;

            cur_y += 3;
            using (Pen pen = new Pen(Brushes.Black, 2))
            {
                e.Graphics.DrawLine(pen, new PointF(leftMargin, cur_y), new PointF((e.MarginBounds.Width + 10), cur_y));
            }
            cur_y += 3;
            int i = 0;
            int stampate = 0;
            // Only entries with stesso_codmag "1" are printed and counted; anonymous ones are
            // skipped, and the loop stops at the bottom margin even if entries remain.
            while (i < lst_dati.Count && cur_y < e.MarginBounds.Bottom)
            {
                dati_cerca l = lst_dati[i];
                if (l.stesso_codmag == "1")
                {
                    e.Graphics.DrawString(l.nome, fnt_normal, Brushes.Black, new PointF(leftMargin, cur_y));
                    float prev_x = cur_x;
                    // Columns use fixed widths measured from sample text: 30 'M' characters for
                    // the name, 11 digits for the phone, 5 for the province, "123.12" for the
                    // distance.
                    cur_x += e.Graphics.MeasureString("MMMMMMMMMMMMMMMMMMMMMMMMMMMMMM", fnt_normal).Width;

                    e.Graphics.DrawString(l.telefono, fnt_normal, Brushes.Black, new PointF(cur_x, cur_y));
                    prev_x = cur_x;
                    cur_x += e.Graphics.MeasureString("12345678901", fnt_normal).Width;

                    e.Graphics.DrawString(l.prov, fnt_normal, Brushes.Black, new PointF(cur_x, cur_y));
                    prev_x = cur_x;
                    cur_x += e.Graphics.MeasureString("12345", fnt_normal).Width;

                    e.Graphics.DrawString((l.distanza == 0 ? "" : l.distanza.ToString("0.0")) + " Km", fnt_normal, Brushes.Black, new PointF(cur_x, cur_y));
                    prev_x = cur_x;
                    cur_x += e.Graphics.MeasureString("123.12", fnt_normal).Width;

                    float current_y1 = cur_y;

                    SizeF recth1 = e.Graphics.MeasureString("S", fnt_normal);

                    // Line height is 1.25 times the height of "S" in the normal font.
                    cur_y = current_y1 + recth1.Height * 1.25F;
                    cur_x = leftMargin;
                    stampate += 1;
                }
                i++;
            }
            // Prints e.g. "12/15": entries drawn on this page over the total found count shown in
            // the header.
            e.Graphics.DrawString(stampate.ToString() + "/" + lblTrovateTotali.Text, fnt_bold, Brushes.Black, p_fin_farm_stampate);

            sf = e.Graphics.MeasureString("www.pharmacy-search.example", fnt_bold);
            // Centred on the page width and placed one text height below the bottom margin.
            e.Graphics.DrawString("www.pharmacy-search.example", fnt_bold, Brushes.Black, new PointF(e.PageBounds.Width / 2 - sf.Width / 2,
                e.MarginBounds.Bottom + sf.Height));

            // i font di ogni pagina si rilasciano
            fnt_title.Dispose();
            fnt_title_bold.Dispose();
            fnt_bold.Dispose();
            fnt_normal.Dispose();
        }

        /// <summary>
        /// Draws a label in the normal font at leftMargin and its value in bold right after it,
        /// returning the x where the value ends and the y of the next line (cur_y plus the value's
        /// height). Callers pass cur_x equal to leftMargin, so the value starts just past the
        /// label.
        /// </summary>
        private PointF stampa_campo(string descrizione, string valore, PrintPageEventArgs e, Font fnt_bold, Font fnt_norm, float leftMargin, float cur_x, float cur_y)
        {
            SizeF sf = e.Graphics.MeasureString(descrizione, fnt_norm);
            e.Graphics.DrawString(descrizione, fnt_norm, Brushes.Black, new PointF(leftMargin, cur_y));
            cur_x = cur_x + sf.Width;
            sf = e.Graphics.MeasureString(valore, fnt_bold);
            e.Graphics.DrawString(valore, fnt_bold, Brushes.Black, new PointF(cur_x, cur_y));
            cur_x = cur_x + sf.Width;
            cur_y = cur_y + sf.Height;
            return new PointF(cur_x, cur_y);
        }
        
        private void FormDisponibilita_Load(object sender, EventArgs e)
        {
            LocFinestra lf = PosFinestra.LoadPos("ttf_disponibilita");
            if (lf != null)
            {
                // Manual start position is needed, or the designer's CenterScreen would override
                // the saved location.
                this.StartPosition = FormStartPosition.Manual;
                this.Location = lf.point;
                this.Size = lf.size;
            }
            // Keeps the form above other windows while replies and requests are pending.
            this.TopMost = true;
        }

    }
}
