// Sostituto della libreria client UFI (non disponibile): elenco dei prodotti trovati da
// win_ufi.Cerca, letti dalla stessa connessione; OK imposta minsan_selected.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace UFI.WIN
{
    public class FrmListProd : Form
    {
        public string minsan_selected;
        List<string> codici = new List<string>();
        ListBox lista = new ListBox();
        Button btnOk = new Button();
        Button btnAnnulla = new Button();

        public FrmListProd(win_ufi conn, string testo)
        {
            int n = int.Parse(util.bytearray_to_string(conn.Par[0]));
            for (int i = 0; i < n; i++)
            {
                if (!conn.ReadCommand())
                    throw new InvalidOperationException(conn.err_msg);
                codici.Add(util.bytearray_to_string(conn.Par[0]));
                lista.Items.Add(util.bytearray_to_string(conn.Par[0]) + "  " + util.bytearray_to_string(conn.Par[1]) + "  " + util.bytearray_to_string(conn.Par[2]));
            }
            lista.SelectedIndex = 0;

            Text = "Prodotti: " + testo;
            ClientSize = new System.Drawing.Size(420, 240);
            lista.SetBounds(8, 8, 404, 190);
            btnOk.SetBounds(256, 206, 75, 25);
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Click += new EventHandler(btnOk_Click);
            btnAnnulla.SetBounds(337, 206, 75, 25);
            btnAnnulla.Text = "Annulla";
            btnAnnulla.DialogResult = DialogResult.Cancel;
            lista.DoubleClick += new EventHandler(btnOk_Click);
            Controls.AddRange(new Control[] { lista, btnOk, btnAnnulla });
            AcceptButton = btnOk;
            CancelButton = btnAnnulla;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
        }

        void btnOk_Click(object sender, EventArgs e)
        {
            minsan_selected = codici[lista.SelectedIndex];
            DialogResult = DialogResult.OK;
        }
    }
}
