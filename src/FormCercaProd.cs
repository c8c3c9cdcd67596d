/*
 * Looks up a product by a nine-digit numeric code or by free text through a `win_ufi` connection.
 * A numeric code goes through `EseguiRicerca`, which sends an availability query and shows the
 * reply in `FormDisponibilita`. Free text runs `Cerca` and opens `FrmListProd`, whose chosen code
 * is written back into `txtMinsan` for a second search. When `modalita` is 1, a `TtfClient` first
 * supplies the pharmacy code and licence. `abilita_pulsanti` locks the controls while a search
 * runs, and `posso_chiudere` decides in `FormClosing` whether the window may close.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UFI;
using UFI.WIN;

namespace WinCalverex
{
    public partial class FormCercaProd : Form
    {
        /// <summary>
        /// Number of pieces requested, either 1 or 2, kept in step with the two radio buttons and
        /// sent as a field of the availability query.
        /// </summary>
        int pezzi = 1;
        /// <summary>
        /// Licence sent as the last query field; in mode 1 it is replaced by the one the local
        /// server returns.
        /// </summary>
        string licenza;
        /// <summary>
        /// `errore` is set only on an authentication failure; `posso_chiudere` must be true for
        /// `FormClosing` to let the window close; both are public so the caller can read them after
        /// the dialog ends.
        /// </summary>
        public bool errore,posso_chiudere;

        public FormCercaProd(string licenza)
        {
            this.licenza = licenza;
            InitializeComponent();
        }

        /// <summary>
        /// The button carries `DialogResult.Cancel`; setting the flag lets `FormClosing` accept the
        /// close that this result requests.
        /// </summary>
        private void btnChiudi_Click(object sender, EventArgs e)
        {
            posso_chiudere = true;
        }

        /// <summary>
        /// Pastes only text of exactly 9 characters that parses as a long, so "012345678" is
        /// accepted and "12345" leaves the box unchanged.
        /// </summary>
        private void btnPaste_Click(object sender, EventArgs e)
        {
            string s = Clipboard.GetText().Trim();
            long minsan;

            if (s.Length == 9 && long.TryParse(s, out minsan))
            {
                txtMinsan.Text = s;
            }
        }

        /// <summary>
        /// Both radios share this handler, and it fires for the one being unchecked as well as the
        /// one being checked; testing both states leaves `pezzi` matching whichever is checked.
        /// </summary>
        private void radio1_CheckedChanged(object sender, EventArgs e)
        {
            if (radio2.Checked)
                pezzi = 2;

            if (radio1.Checked)
                pezzi = 1;
        }

        private void btnCerca1_Click(object sender, EventArgs e)
        {
            long minsan_check;
            string s;
            FrmListProd
              frmListProd;

            // Reset on every search so a failure from an earlier attempt is not reported again.
            errore = false;

            // When enabled, a nine-digit code on the clipboard is cleared, so the next `Shown`
            // does not copy the same code into the box again.
            if (Program.Conf.controlla_clipboard == 1)
            {
                s = null;
                // Reading the clipboard can throw if another process holds it; the error is
                // swallowed and `s` stays null, which skips the clear.
                try
                {
                    if (Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.Text))
                    {
                        s = Clipboard.GetText().Trim();
                    }
                }
                catch
                {

                }

                if (s != null && s.Length == 9 && long.TryParse(s, out minsan_check))
                {
                    // come la lettura, anche la cancellazione puo' trovare gli appunti occupati
                    try
                    {
                        Clipboard.Clear();
                    }
                    catch
                    {
                    }
                }
            }

            // Inner spaces become '/', so "ABC DEF" is searched as "ABC/DEF".
            s = txtMinsan.Text.Trim().Replace(" ", "/");

            // Empty input does nothing and the controls stay enabled.
            if (s.Length > 0)
            {
                win_ufi
                    conn = null;

                // Nine numeric characters go straight to the availability query; anything else
                // falls through to the text search.
                if (s.Length == 9 && long.TryParse(s, out minsan_check))
                {
                    // Kept because mode 1 overwrites `licenza` with the local server's value; it
                    // is put back after `EseguiRicerca` returns.
                    string tmp_lic = licenza;

                    abilita_pulsanti(false);


                    // Mode 1 gets the pharmacy code and licence from a local server; if that
                    // fails, the controls are re-enabled and the search stops.
                    if (Program.Conf.modalita == 1)
                    {
                        TtfClient
                            ttfclient;


                        ttfclient = new TtfClient(Program.Conf.indirizzo_server_ttf_locale,Program.Conf.porta_server_ttf_locale);

                        if (!ttfclient.scarica_dati())
                        {
                            if (ttfclient.errore.Length > 4)
                                MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttfclient.errore.ToString() + ".");
                            else
                                MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttfclient.errore.ToString() + ".");

                            abilita_pulsanti(true);
                            return;
                        }

                        Program.Conf.CodiceFarmacia = ttfclient.cod_farmacia;
                        licenza = ttfclient.licenza;
                    }


                    try
                    {
                        // The constructor and `ConOpen` share one try, so an exception from either
                        // shows the same message.
                        conn = new win_ufi("bancadati.example", 8877);

                        conn.ConOpen("bancadati.example", 8877, Program.Conf.CodiceFarmacia);
                    }
                    catch
                    {
                        MessageBox.Show("Impossibile stabilire la connessione, verificare la configurazione o riprovare piu' tardi", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        abilita_pulsanti(true);
                        return;
                    }

                    // `ConOpen` can return without throwing yet leave the connection closed;
                    // `err_msg` then holds the reason.
                    if (!conn.Connesso)
                    {
                        MessageBox.Show(conn.err_msg, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        abilita_pulsanti(true);
                        return;
                    }

                    // `EseguiRicerca` shows its own errors and re-enables the controls on every
                    // path.
                    EseguiRicerca(s, conn);
                    licenza = tmp_lic;
                    return;
                }

                // Text searches are sent in upper case.
                s = s.ToUpper();

                abilita_pulsanti(false);
                if (Program.Conf.modalita == 1)
                {
                    TtfClient
                        ttfclient;


                    ttfclient = new TtfClient(Program.Conf.indirizzo_server_ttf_locale, Program.Conf.porta_server_ttf_locale);

                    if (!ttfclient.scarica_dati())
                    {
                        if (ttfclient.errore.Length > 4)
                            MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttfclient.errore.ToString() + ".");
                        else
                            MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttfclient.errore.ToString() + ".");

                        abilita_pulsanti(true);
                        return;
                    }

                    Program.Conf.CodiceFarmacia = ttfclient.cod_farmacia;
                    licenza = ttfclient.licenza;
                }
                try
                {
                    conn = new win_ufi("bancadati.example", 8877);
                    conn.ConOpen("bancadati.example", 8877,Program.Conf.CodiceFarmacia);
                    // Unlike the code path, the text search also opens the archive and table
                    // before `Cerca`; on any exception the connection is closed if it is still up.
                    conn.ArcOpen(0);
                    conn.TabOpen(0);
                    conn.TabGetRegion();
                }
                catch
                {
                    MessageBox.Show("Impossibile stabilire la connessione, verificare la configurazione o riprovare piu' tardi", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (conn != null && conn.Connesso)
                        conn.ConClose();
                    abilita_pulsanti(true);
                    return;
                }

                if (!conn.Connesso)
                {
                    MessageBox.Show(conn.err_msg, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    abilita_pulsanti(true);
                    return;
                }

                // A hit opens the product list and a miss shows a message; both paths close the
                // connection below.
                if (conn.Cerca(s, 0))
                {
                    frmListProd = null;

                    // The lock taken here is released after the list closes, or straight away if
                    // building the list fails.
                    conn.InitLock("lista_prod");
                    try
                    {
                        frmListProd = new FrmListProd(conn, s);
                    }
                    catch
                    {
                        MessageBox.Show("Errore di comunicazione con il server, n. 1001");
                        conn.CloseLock();
                        conn.ConClose();
                        abilita_pulsanti(true);
                        return;
                    }


                    if (frmListProd != null)
                    {
                        string old = lblSearch.Text;

                        // `lblSearch` is visible here because the controls were disabled, so this
                        // text shows while the list is open; the old text is restored afterward.
                        lblSearch.Text = "Consultazione banca dati...";
                        
                        try
                        {
                            if (frmListProd.ShowDialog() == DialogResult.OK)
                            {
                                // The selected code only fills the box, and a second search click
                                // is needed to query availability.
                                txtMinsan.Text = frmListProd.minsan_selected;
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Errore di comunicazione con il server, n. 1002");
                        }

                        lblSearch.Text = old;
                    }

                    conn.CloseLock();
                    abilita_pulsanti(true);
                }
                else
                {
                    MessageBox.Show("Nessun prodotto trovato", "Ricerca prodotti", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    abilita_pulsanti(true);
                }
                conn.ConClose();
            }
        }

        /// <summary>
        /// Sends "BDCP|1|code|pieces|licence", for example "BDCP|1|012345678|2|" followed by the
        /// licence, then reads the reply fields into `conn.Par`.
        /// </summary>
        void EseguiRicerca(string minsan,win_ufi conn)
        {
            if (!conn.inviaQuery("BDCP|1|" + minsan + "|" + pezzi.ToString() + "|" + licenza))
            {
                MessageBox.Show("Errore di comunicazione con il server, riprovare piu' tardi", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (conn.Connesso)
                    conn.ConClose();
                abilita_pulsanti(true);
                return;
            }

            if (!conn.ReadCommand())
            {
                MessageBox.Show(conn.err_msg, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (conn.Connesso)
                    conn.ConClose();

                // On an authentication failure both flags are set before `Close()`, so
                // `FormClosing` allows the close and the caller can see `errore`.
                if (conn.err_msg == "Errore di autenticazione")
                {
                    errore = true;
                    posso_chiudere = true;
                    Close();
                }

                abilita_pulsanti(true);
                return;
            }

            int disponibilita;
            int quantita;
            string data_ultimo_acquisto;
            string nome_prodotto;
            string minsan2;
            string ditta;
            int pack;
            int confezioni_piu_costose;

            pack = 0;
            confezioni_piu_costose = 0;

            // At least eight fields are required, and the first two must parse as integers
            // (availability and the number of pharmacies queried).
            if (conn.Par.Length < 8 || !int.TryParse(UFI.util.bytearray_to_string(conn.Par[0]), out disponibilita) || !int.TryParse(UFI.util.bytearray_to_string(conn.Par[1]), out quantita))
            {
                MessageBox.Show("Errore di comunicazione", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (conn.Connesso)
                    conn.ConClose();
                abilita_pulsanti(true);
                return;
            }

            data_ultimo_acquisto = UFI.util.bytearray_to_string(conn.Par[2]);
            nome_prodotto = UFI.util.bytearray_to_string(conn.Par[3]).Trim();
            minsan2 = UFI.util.bytearray_to_string(conn.Par[4]).Trim();
            ditta = UFI.util.bytearray_to_string(conn.Par[5]).Trim();

            
            
            // A failed parse leaves `pack` and `confezioni_piu_costose` at 0.
            int.TryParse(UFI.util.bytearray_to_string(conn.Par[6]).Trim(), out pack);
            int.TryParse(UFI.util.bytearray_to_string(conn.Par[7]).Trim(), out confezioni_piu_costose);
            

            // An availability of zero reports `quantita` as the number of pharmacies that were
            // asked.
            if (disponibilita == 0)
            {
                conn.ConClose();
                MessageBox.Show("Nessuna delle " + quantita.ToString() + " farmacie interrogate ha la quantita' richiesta in giacenza", nome_prodotto, MessageBoxButtons.OK, MessageBoxIcon.Error);
                abilita_pulsanti(true);
                return;
            }


            lblSearch.Visible = false;

            // On success the open connection is handed to the result form and is not closed here.
            FormDisponibilita
                a = new FormDisponibilita(nome_prodotto, ditta, quantita, disponibilita, conn, minsan2, data_ultimo_acquisto, pezzi, pack, confezioni_piu_costose);

            // 90% of the work-area width by 90% of the work-area height minus this form's height;
            // with a 1920×1040 area and a form 133 high, that gives 1728×816.
            a.Size = new Size((int)(Screen.PrimaryScreen.WorkingArea.Width * 0.9), (int)((Screen.PrimaryScreen.WorkingArea.Height - Size.Height) * 0.9));
            
            // `TopMost` is dropped while the result window is open so this form does not cover it.
            TopMost = false;
            a.ShowDialog();
            TopMost = true;
            abilita_pulsanti(true);
        }

        /// <summary>
        /// Enables or disables every input together and shows `lblSearch` only while disabled.
        /// `DoEvents` and `Refresh` repaint at once, because the network calls that follow block
        /// the UI thread.
        /// </summary>
        void abilita_pulsanti(bool abilita)
        {
            btnCerca1.Enabled = abilita;
            btnChiudi.Enabled = abilita;
            btnPaste.Enabled = abilita;
            radio1.Enabled = abilita;
            radio2.Enabled = abilita;
            txtMinsan.Enabled = abilita;
            lblSearch.Visible = !abilita;
            btnRm.Enabled = abilita;
            Application.DoEvents();
            this.Refresh();
        }

        private void FormCercaProd_FormClosing(object sender, FormClosingEventArgs e)
        {
            // `btnCerca1` also carries `DialogResult.OK` and is the `AcceptButton`, so its close
            // request is cancelled here unless `posso_chiudere` is set.
            e.Cancel = !posso_chiudere;
        }

        private void btnRm_Click(object sender, EventArgs e)
        {
            txtMinsan.Text = "";
        }

        private void FormCercaProd_Shown(object sender, EventArgs e)
        {
            // Cleared on every show, so only the Close button or an authentication error can close
            // the form again.
            posso_chiudere = false;

            if (Clipboard.ContainsText())
            {
                string s = Clipboard.GetText().Trim();
                long minsan;

                if (s.Length == 9 && long.TryParse(s, out minsan))
                {
                    txtMinsan.Text = s;
                }
            }

            this.Activate();
            this.Focus();
            // Selecting the existing text means typing replaces a code prefilled from the
            // clipboard.
            txtMinsan.Select(0, txtMinsan.Text.Length);
            txtMinsan.Focus();
        }

        private void FormCercaProd_Load(object sender, EventArgs e)
        {
            // The height is derived from the text box height (7.14 times it), then the form is
            // placed in the bottom-right corner of the primary work area, which
            // `StartPosition.Manual` allows.
            Height = (int)(7.14 * txtMinsan.Height);
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Size.Width, Screen.PrimaryScreen.WorkingArea.Height - Size.Height);
        }

        private void linkUfi_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the site with the system's default handler for the URL.
            System.Diagnostics.Process.Start("http://www.servizio-farmaci.example");
        }
    }
}
