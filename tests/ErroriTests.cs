/*
 * Checks the error paths of a FormCercaProd search against three setups: no server at all, the
 * stub bank data, and a fake TCP server that sends fixed replies. Cerca runs one search through
 * Ui.Esegui and collects the text of every message box through Ui.ChiudiMessaggio. FintaBanca
 * scripts a reply for each incoming line by its query prefix. The tests that bind port 8877 stop
 * their listener in finally, so the next test can bind it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WinCalverex.Tests
{
    // i percorsi d'errore su cui poggiano le ricerche
    public class ErroriTests
    {
        /// <summary>
        /// dopo runs right after the search inside the same Ui.Esegui action. It can therefore read
        /// form state, such as errore, once the error path has run.
        /// </summary>
        static List<string> Cerca(string licenza, Action<FormCercaProd> dopo = null)
        {
            List<string> messaggi = new List<string>();
            Ui.Esegui(() =>
            {
                FormCercaProd fc = new FormCercaProd(licenza);
                LavoriTests.Cerca(fc, LavoriTests.Minsan);
                if (dopo != null)
                    dopo(fc);
            }, f => Ui.ChiudiMessaggio(f, messaggi));
            return messaggi;
        }

        [Fact]
        public void Rifiuti_CodiceSconosciutoELicenzaErrata()
        {
            using (new Banca())
            {
                // F9999 is not among the stub bank's pharmacies.
                Ambiente.Conf("F9999", "x");
                Assert.Equal(new[] { "Accesso non autorizzato" }, Cerca("x"));

                // licenza rifiutata: la finestra si chiude con errore, che Program restituisce
                Ambiente.Conf("F0001", "sbagliata");
                bool errore = false;
                Assert.Equal(new[] { "Errore di autenticazione" }, Cerca("sbagliata", fc => errore = fc.errore));
                Assert.True(errore);
            }
        }

        [Fact]
        public void ServiziIrraggiungibili()
        {
            // No Banca is started here, so nothing listens on 8877 and the connection fails.
            Ambiente.Conf("F0001", "x");
            Assert.Equal(new[] { "Impossibile stabilire la connessione, verificare la configurazione o riprovare piu' tardi" }, Cerca("x"));

            // With modalita 1 the search goes through the local server on 8878. Its message has a
            // variable tail, so only the start is checked.
            Program.Conf.modalita = 1;
            string[] m = Cerca("x").ToArray();
            Assert.Single(m);
            Assert.StartsWith("Impossibile stabilire la connessione con il server locale", m[0]);
        }

        // una banca dati finta sulla porta 8877: a ogni riga ricevuta scrive risposta(riga)
        static TcpListener FintaBanca(Func<string, string> risposta)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 8877);
            // ReuseAddress lets the listener bind right after an earlier test closed a socket on
            // the same port.
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            // Serves one client at a time on a background thread. l.Stop makes AcceptTcpClient
            // throw, and the empty catch then ends the thread.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient c = l.AcceptTcpClient())
                        {
                            StreamReader r = new StreamReader(c.GetStream());
                            StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
                            string riga;
                            // ReadLine strips the newline and sends one reply per line, so every
                            // scripted reply must carry its own "\n".
                            while ((riga = r.ReadLine()) != null)
                                w.Write(risposta(riga));
                        }
                    }
                }
                catch (Exception) { }   // l.Stop()
            }) { IsBackground = true }.Start();
            return l;
        }

        [Fact]
        public void DisponibilitaConRecordMalformato_ChiudeLaFinestra()
        {
            // The BDCP|1 reply announces one record. That record has the word due where the
            // well-formed reply in the last test has the number 2. Every other query gets a bare
            // OK.
            TcpListener l = FintaBanca(q => q.StartsWith("BDCP|1") ? "OK|1|1|01|PRODOTTO|MI|" + LavoriTests.Minsan + "|1|4\nOK|F0002|MI|due|01|n|t|1.0\n" : "OK\n");
            try
            {
                Ambiente.Conf("F0001", "x");
                Assert.Equal(new[] { "Errore di comunicazione con il server" }, Cerca("x"));
            }
            finally
            {
                l.Stop();
            }
        }

        [Fact]
        public void RichiesteTutteRifiutate_UnaNuovaRichiestaLasciaLeRighe()
        {
            // BDCP|1 lists three pharmacies, and every BDCP|2 request is refused with ERR.
            TcpListener l = FintaBanca(q => q.StartsWith("BDCP|1") ? "OK|3|3|01|PRODOTTO|MI|" + LavoriTests.Minsan + "|3|4\n"
                + "OK|F0002|MI|2|01|Farmacia A|1|1.0\nOK|F0003|MI|2|01|Farmacia B|2|2.0\nOK|F0004|MI|2|01|Farmacia C|3|3.0\n"
                : q.StartsWith("BDCP|2") ? "ERR|Farmacia sconosciuta\n" : "OK\n");
            List<string> messaggi = new List<string>();
            string[] righe = null;
            // fase 0 waits for the three rows. fase 1 waits for the first failure message and the
            // re-enabled button. fase 2 waits for the second message, or 10 s. fase 3 stops
            // further actions.
            int fase = 0;
            DateTime limite = DateTime.MaxValue;
            try
            {
                Ambiente.Conf("F0001", "x");
                // la prima e la terza, due volte: la seconda volta le righe sono gia' nascoste
                Ui.Esegui(() => LavoriTests.Cerca(new FormCercaProd("x"), LavoriTests.Minsan), f =>
                {
                    Ui.ChiudiMessaggio(f, messaggi);
                    if (!(f is FormDisponibilita))
                        return;
                    // The request button being enabled again is the sign that the form has
                    // finished with the previous request.
                    bool pronto = ((Button)Ambiente.Campo(f, "btnRichiesta")).Enabled;
                    if (fase == 0 && LavoriTests.Griglia(f).Rows.Count == 3)
                    {
                        fase = 1;
                        // Picks Farmacia A and Farmacia C (rows 0 and 2).
                        LavoriTests.ChiediConferma(f, 0, 2);
                    }
                    else if (fase == 1 && messaggi.Count == 1 && pronto)
                    {
                        fase = 2;
                        limite = DateTime.Now.AddSeconds(10);
                        // Presses the request button a second time, with the same rows still in
                        // the grid. BeginInvoke queues the click so it runs after this callback
                        // returns.
                        f.BeginInvoke(new Action(() => Ambiente.Chiama(f, "btnRichiesta_Click", null, EventArgs.Empty)));
                    }
                    else if (fase == 2 && (messaggi.Count == 2 && pronto || DateTime.Now > limite))
                    {
                        fase = 3;
                        righe = LavoriTests.Righe(f, true);
                        f.BeginInvoke(new Action(f.Close));
                    }
                });
            }
            finally
            {
                l.Stop();
            }
            // Only the two chosen rows remain, each with status "richiesta fallita". There is one
            // failure message per press.
            Assert.Equal(new[] { "Farmacia A|1.0|richiesta fallita", "Farmacia C|3.0|richiesta fallita" }, righe);
            Assert.Equal(new[] { "Non e' stato possibile inviare le richieste", "Non e' stato possibile inviare le richieste" }, messaggi);
        }
    }
}
