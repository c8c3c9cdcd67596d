/*
 * Starts the program: loads settings from WinCalverex.xml under local application data, runs
 * LeggiWfar on a background thread with a message queue, then shows FormCercaProd modally and
 * returns 1 if its errore is set, else 0.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace WinCalverex
{
    static class Program
    {
        public static Configurazione Conf;

        [STAThread]
        static int Main()
        {
            string cartella = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(cartella);
            // A missing or malformed settings file throws here, before any thread starts.
            using (FileStream fs = File.OpenRead(Path.Combine(cartella, "WinCalverex.xml")))
                Conf = (Configurazione)new XmlSerializer(typeof(Configurazione)).Deserialize(fs);

            Messaggi coda = new Messaggi();
            LeggiWfar lw = new LeggiWfar(Conf.licenza, Conf.CodiceFarmacia, coda);
            lw.StatusBlocked += delegate
            {
                MessageBox.Show("Licenza rifiutata dalla banca dati: il magazzino non viene piu' inviato.", "Trova il tuo farmaco", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            Thread t = new Thread(new ThreadStart(lw.start));
            // A background thread does not keep the process running, so closing the dialog ends
            // the program.
            t.IsBackground = true;
            t.Start();

            FormCercaProd f = new FormCercaProd(Conf.licenza);
            f.ShowDialog();
            return f.errore ? 1 : 0;
        }
    }
}
