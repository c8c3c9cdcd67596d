/*
 * Drives each job of the program end to end: stock upload by LeggiWfar, search by code and by
 * name, availability requests answered by other pharmacies, messages from the bank and the relay,
 * the real executable at start-up, window position, printing and the clipboard. Most tests start a
 * fresh Banca and set Program.Conf through Ambiente.Conf. They then pass Ui.Esegui an action plus
 * a callback that is handed forms and reacts to them through phase variables and Tag marks.
 * Private handlers and fields are reached by name through Ambiente.Chiama and Ambiente.Campo, so
 * renaming them in the forms breaks these tests. Risponde plays the other pharmacies in-process by
 * temporarily swapping Program.Conf.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using UFI.WIN;
using Xunit;

namespace WinCalverex.Tests
{
    // un test per ogni lavoro del programma, attraverso le sue classi come le unisce Program
    public class LavoriTests
    {
        /// <summary>
        /// Product code used in most tests. Banca.Giacenza gives it stock at the chosen pharmacies.
        /// </summary>
        public const string Minsan = "100000011";

        internal static void Cerca(FormCercaProd fc, string testo)
        {
            fc.txtMinsan.Text = testo;
            // Calls the click handler directly, with a null sender, so the search runs
            // synchronously inside the caller.
            Ambiente.Chiama(fc, "btnCerca1_Click", null, EventArgs.Empty);
        }

        internal static DataGridView Griglia(Form f)
        {
            return (DataGridView)Ambiente.Campo(f, "dataGridView1");
        }

        // righe della griglia come "nome|telefono|km" oppure, con stato, "nome|km|stato"
        internal static string[] Righe(Form f, bool stato = false)
        {
            // Cells 1, 2, 5 and 4 hold name, phone, km and status, for example "Farmacia del
            // Corso|02 5550102|3.3", or with stato "Farmacia del Corso|3.3|prodotto disponibile".
            return Griglia(f).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + "|" + (stato ? "" : r.Cells[2].Value + "|") + r.Cells[5].Value
                + (stato ? "|" + r.Cells[4].Value : "")).ToArray();
        }

        internal static Thread Avvia(LeggiWfar lw)
        {
            Thread t = new Thread(lw.start);
            // Background, so a reader loop that is still running never keeps the test process
            // alive; the tests end it with Abort.
            t.IsBackground = true;
            t.Start();
            return t;
        }

        static int ChecksumBanca(string codice)
        {
            // The first field of the BDMT reply is the checksum the bank holds for that pharmacy.
            return int.Parse(Banca.Chiedi(codice, "BDMT|" + codice)[0]);
        }

        static int ChecksumProgramma(LeggiWfar lw)
        {
            // Reads the stock file the way LeggiWfar does and computes its checksum, so equality
            // with ChecksumBanca means the whole file has arrived.
            return (int)Ambiente.Chiama(lw, "check_checksum", Ambiente.Chiama(lw, "leggi_magazzino"));
        }

        [Fact]
        public void Magazzino_ArrivaAllaBancaDati_PoiLeVariazioni_LicenzaErrataBlocca()
        {
            using (new Banca())
            {
                Ambiente.Conf("F0001", Banca.Licenza("F0001"));
                // un codice con uno spazio, che il lettore accetta, conta nel checksum solo per le cifre
                Ambiente.ScriviFarma3("10000001100003", "10000003500001", "10000005000002", "10000007 00001");
                LeggiWfar lw = new LeggiWfar(Program.Conf.licenza, "F0001", new Messaggi());
                Thread t = Avvia(lw);
                try
                {
                    // Waits until the bank holds the full first stock file.
                    Ui.Attendi(() => ChecksumBanca("F0001") == ChecksumProgramma(lw));
                    int primo = ChecksumBanca("F0001");

                    // quantita' cambiata e prodotto tolto: passano dallo spool
                    Ambiente.ScriviFarma3("10000001100001", "10000005000002", "10000007 00001");
                    // Both conditions are needed, because equality alone already held before the
                    // new file was read.
                    Ui.Attendi(() => ChecksumBanca("F0001") != primo && ChecksumBanca("F0001") == ChecksumProgramma(lw));
                    string spool = File.ReadAllText(Path.Combine(Ambiente.Dati, "UFIList.dat"));
                    // Lines are trimmed of the last newline and sorted, so the order in which
                    // variations were written does not matter.
                    Assert.Equal(new[] { "00000000000001", "000000000CCCCC" }, spool.TrimEnd('\n').Split('\n').OrderBy(r => r));
                }
                finally
                {
                    // Stops the first reader before the second part installs another
                    // configuration.
                    t.Abort();
                }

                Ambiente.Conf("F0003", "sbagliata");
                bool bloccato = false;
                LeggiWfar lw2 = new LeggiWfar("sbagliata", "F0003", new Messaggi());
                // A wrong licence must raise StatusBlocked, and the test waits for it.
                lw2.StatusBlocked += delegate { bloccato = true; };
                t = Avvia(lw2);
                Ui.Attendi(() => bloccato);
                t.Abort();
            }
        }

        [Fact]
        public void RicercaPerCodice_ElencaInOrdine_NomiSoloDelProprioMagazzino()
        {
            using (new Banca())
            {
                // Gives two pieces to each of the four other pharmacies.
                foreach (string f in new[] { "F0002", "F0003", "F0004", "F0005" })
                    Banca.Giacenza(f, Minsan, "00002");
                Ambiente.Conf("F0001", Banca.Licenza("F0001"));
                string[] righe = null;
                List<string> messaggi = new List<string>();

                Ui.Esegui(() =>
                {
                    FormCercaProd fc = new FormCercaProd(Program.Conf.licenza);
                    Cerca(fc, Minsan);
                    // The second code and the empty field are searched after the first. Across all
                    // three searches exactly one message box is expected.
                    Cerca(fc, "100000124");
                    Cerca(fc, "");
                }, f =>
                {
                    // righe == null keeps only the first grid that shows four rows.
                    if (f is FormDisponibilita && righe == null && Griglia(f).Rows.Count == 4)
                    {
                        righe = Righe(f);
                        f.BeginInvoke(new Action(f.Close));
                    }
                    Ui.ChiudiMessaggio(f, messaggi);
                });

                // Pharmacies without a phone or a distance show empty cells, and the rows must
                // come in exactly this order.
                Assert.Equal(new[] { "Farmacia del Corso|02 5550102|3.3", "Farmacia Comunale|0382 555104|31.2", "Farmacia 3||6.8", "Farmacia 4||" }, righe);
                Assert.Equal(new[] { "Nessuna delle 4 farmacie interrogate ha la quantita' richiesta in giacenza" }, messaggi);
            }
        }

        [Fact]
        public void RicercaPerNome_IlProdottoSceltoFinisceNelCampo()
        {
            using (new Banca())
            {
                Ambiente.Conf("F0001", Banca.Licenza("F0001"));
                string scelto = null;
                string[] elenco = null;
                List<string> messaggi = new List<string>();

                Ui.Esegui(() =>
                {
                    FormCercaProd fc = new FormCercaProd(Program.Conf.licenza);
                    // This name opens FrmListProd. The callback picks its second entry, which must
                    // land in txtMinsan as 100000023.
                    Cerca(fc, "paracetamolo");
                    scelto = fc.txtMinsan.Text;
                    // This name finds nothing and gives the single "Nessun prodotto trovato"
                    // message.
                    Cerca(fc, "paracetamolo 2000");
                }, f =>
                {
                    if (f is FrmListProd && elenco == null)
                    {
                        ListBox l = f.Controls.OfType<ListBox>().First();
                        elenco = l.Items.Cast<string>().ToArray();
                        // Queued with BeginInvoke, so the selection and the OK click run after the
                        // callback, while the list dialog is open.
                        f.BeginInvoke(new Action(() =>
                        {
                            l.SelectedIndex = 1;
                            f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                        }));
                    }
                    Ui.ChiudiMessaggio(f, messaggi);
                });

                Assert.Equal(2, elenco.Length);
                Assert.Equal("100000023", scelto);
                Assert.Equal(new[] { "Nessun prodotto trovato" }, messaggi);
            }
        }

        // sceglie le righe date, nell'ordine, e preme "Chiedi conferma"
        internal static void ChiediConferma(Form f, params int[] righe)
        {
            f.BeginInvoke(new Action(() =>
            {
                foreach (int r in righe)
                    Ambiente.Chiama(f, "dataGridView1_CellMouseClick", null, new DataGridViewCellMouseEventArgs(0, r, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                Ambiente.Chiama(f, "btnRichiesta_Click", null, EventArgs.Empty);
            }));
        }

        // la farmacia codice risponde alla richiesta ricevuta: contatta_server finche' la sua
        // finestra non ha la risposta, poi ancora una volta per inviarla
        internal static void Risponde(string codice)
        {
            // LeggiWfar and the forms read the global Program.Conf, so the answering pharmacy runs
            // under its own code and licence. The caller's configuration is put back at the end.
            Configurazione mia = Program.Conf;
            Messaggi coda = new Messaggi();
            Ambiente.Conf(codice, Banca.Licenza(codice));
            LeggiWfar lw = new LeggiWfar(Program.Conf.licenza, codice, coda);
            Func<bool> risposto = () =>
            {
                // An InvalidOperationException from risposte_da_inviare counts as no answer queued
                // yet.
                try { return coda.risposte_da_inviare() != null; }
                catch (InvalidOperationException) { return false; }
            };
            // Polls every 200 ms with no time limit of its own. It runs on a background thread,
            // and Richiedi's 40 s deadline ends the test.
            while (!risposto())
            {
                Ambiente.Chiama(lw, "contatta_server");
                Thread.Sleep(200);
            }
            // The extra call sends the answer that the pharmacy's window has queued.
            Ambiente.Chiama(lw, "contatta_server");
            Program.Conf = mia;
        }

        // F0001 cerca Minsan, sceglie le farmacie nell'ordine dato e chiede conferma; risposte dice
        // quale pulsante preme ciascuna farmacia che risponde; quando fine(righe) e' vera preme
        // Chiudi. Torna le righe "nome|km|stato" viste per ultime e i messaggi
        internal static string[] Richiedi(string[] scelte, Dictionary<string, string> risposte, Func<string[], bool> fine, List<string> messaggi)
        {
            Ambiente.Conf("F0001", Banca.Licenza("F0001"));
            string[] righe = null;
            int fase = 0;
            // fase 0 waits for the full grid. fase 1 waits for the grid to shrink to the chosen
            // rows, then starts the responders. fase 2 reads the rows until fine holds or the
            // deadline passes.
            DateTime limite = DateTime.Now.AddSeconds(40);

            Ui.Esegui(() =>
            {
                FormCercaProd fc = new FormCercaProd(Program.Conf.licenza);
                Cerca(fc, Minsan);
            }, f =>
            {
                // Yes answers confirmation boxes, such as the one on closing with pending
                // requests, so closing goes ahead.
                Ui.ChiudiMessaggio(f, messaggi, DialogResult.Yes);
                // Program.Conf holds a responder's code only while Risponde runs. So a
                // FormComunicazione seen then is answered with that pharmacy's button, and Tag
                // keeps it from being clicked twice.
                if (f is FormComunicazione && f.Tag == null && risposte.ContainsKey(Program.Conf.CodiceFarmacia))
                {
                    f.Tag = "";
                    Ui.Clicca(f, risposte[Program.Conf.CodiceFarmacia]);
                }
                if (!(f is FormDisponibilita))
                    return;
                List<dati_cerca> lst = (List<dati_cerca>)Ambiente.Campo(f, "lst_dati");
                // Chooses only once the grid shows every pharmacy in lst_dati.
                if (fase == 0 && lst != null && lst.Count > 0 && Griglia(f).Rows.Count == lst.Count)
                {
                    fase = 1;
                    // Maps each code to its row index, so the order of scelte is the click order.
                    // For example, { F0005, F0002 } clicks the third row, then the first.
                    ChiediConferma(f, scelte.Select(u => lst.FindIndex(d => d.uname == u)).ToArray());
                }
                else if (fase == 1 && Griglia(f).Rows.Count == scelte.Length)
                {
                    fase = 2;
                    // Risponde blocks in a polling loop, so the responders run on a thread of
                    // their own.
                    new Thread(() =>
                    {
                        foreach (string codice in risposte.Keys)
                            Risponde(codice);
                    }) { IsBackground = true }.Start();
                }
                else if (fase == 2)
                {
                    // Refreshed on every pass, so righe holds the last rows seen even when the
                    // deadline ends the wait.
                    righe = Righe(f, true);
                    if (fine(righe) || DateTime.Now > limite)
                    {
                        fase = 3;
                        // chiedi scala attese appena dopo aver scritto lo stato: Chiudi aspetta che l'abbia fatto
                        f.BeginInvoke(new Action(() => { Thread.Sleep(500); Ambiente.Chiama(f, "btnChiudi_Click", null, EventArgs.Empty); }));
                    }
                }
            });
            // Stays null if the grid never reached the request phase.
            return righe;
        }

        static bool Finali(string[] righe)
        {
            // Matches both "prodotto disponibile" and "prodotto non disponibile", so it holds once
            // every pharmacy has answered.
            return righe.All(r => r.EndsWith("disponibile"));
        }

        [Fact]
        public void Richiesta_SiENo_ArrivanoAlleRigheDelleFarmacie()
        {
            using (new Banca())
            {
                Banca.Giacenza("F0002", Minsan, "00002");
                Banca.Giacenza("F0004", Minsan, "00001");
                List<string> messaggi = new List<string>();
                // F0002 answers yes and F0004 answers no.
                string[] righe = Richiedi(new[] { "F0002", "F0004" }, new Dictionary<string, string> { { "F0002", "btnYes" }, { "F0004", "btnNo" } }, Finali, messaggi);

                Assert.Equal(new[] { "Farmacia del Corso|3.3|prodotto disponibile", "Farmacia Comunale|31.2|prodotto non disponibile" }, righe);
                Assert.Empty(messaggi);
            }
        }

        [Fact]
        public void Richiesta_OgniPassaggioChiedeTutteLeRichiesteAperte()
        {
            using (new Banca())
            {
                Banca.Giacenza("F0002", Minsan, "00002");
                Banca.Giacenza("F0004", Minsan, "00001");
                // F0002 non risponde: il si' di F0004 deve arrivare lo stesso
                string[] righe = Richiedi(new[] { "F0002", "F0004" }, new Dictionary<string, string> { { "F0004", "btnYes" } },
                    r => r[1].EndsWith("prodotto disponibile"), new List<string>());

                Assert.Equal("Farmacia Comunale|31.2|prodotto disponibile", righe[1]);
            }
        }

        [Fact]
        public void Richiesta_OgniRigaResta_DellaSuaFarmacia_SceltaInAltroOrdine()
        {
            using (new Banca())
            {
                Banca.Giacenza("F0002", Minsan, "00002");
                Banca.Giacenza("F0004", Minsan, "00002");
                Banca.Giacenza("F0005", Minsan, "00002");
                // scelte la terza e poi la prima
                string[] righe = Richiedi(new[] { "F0005", "F0002" }, new Dictionary<string, string> { { "F0002", "btnYes" }, { "F0005", "btnYes" } },
                    Finali, new List<string>());

                // Rows keep the grid's order, not the click order, and each row keeps its own
                // pharmacy's answer. F0005 shows as Farmacia Rurale with no km.
                Assert.Equal(new[] { "Farmacia del Corso|3.3|prodotto disponibile", "Farmacia Rurale||prodotto disponibile" }, righe);
            }
        }

        [Fact]
        public void Richiesta_ChiudendoConRichiesteInAttesaLeAnnulla()
        {
            using (new Banca())
            {
                Banca.Giacenza("F0002", Minsan, "00002");
                List<string> messaggi = new List<string>();
                // No pharmacy answers, and Chiudi is pressed as soon as the row reads "richiesta
                // inviata", so the request is still pending.
                Richiedi(new[] { "F0002" }, new Dictionary<string, string>(), r => r[0].EndsWith("richiesta inviata"), messaggi);

                Assert.Equal(new[] { "Le richieste pendenti saranno annullate!\nVuoi veramente uscire?" }, messaggi);
                // After closing, the bank is asked with BDCP|3 about the same product and
                // pharmacy, and must answer 1.
                Assert.Equal("1", Banca.Chiedi("F0001", "BDCP|3|" + Minsan + "|1|F0002")[0]);
            }
        }

        [Fact]
        public void Comunicazioni_MostrateEChiuse_LaRispostaPartePoll()
        {
            // The relay port 8878 is the same one Ambiente.Conf gives as porta_server_ttf_locale.
            using (new Banca(porta_relay: 8878, farmacia_relay: "F0003"))
            {
                Ambiente.Conf("F0003", Banca.Licenza("F0003"));
                LeggiWfar lw = new LeggiWfar(Program.Conf.licenza, "F0003", new Messaggi());
                TtfClient relay = new TtfClient("127.0.0.1", 8878);
                List<string> viste = new List<string>();
                bool letta_prima_del_poll = true;

                Ui.Esegui(() =>
                {
                    Ambiente.Chiama(lw, "contatta_server");
                    Ui.Attendi(() => viste.Count == 1 && !Application.OpenForms.OfType<FormComunicazione>().Any());
                    // Message 1 is already closed on screen, but it must not yet be marked at the
                    // relay before the next contatta_server.
                    letta_prima_del_poll = relay.controlla_validita_messaggio("1");
                    Ambiente.Chiama(lw, "contatta_server");
                    Ui.Attendi(() => viste.Count == 2 && !Application.OpenForms.OfType<FormComunicazione>().Any());
                    // The third poll sends the closing of the second message, so both read as
                    // valid at the relay afterwards.
                    Ambiente.Chiama(lw, "contatta_server");
                }, f =>
                {
                    // Tag marks a form as already recorded, so each message is added to viste
                    // once.
                    if (f is FormComunicazione && f.Tag == null)
                    {
                        f.Tag = "";
                        // Records sender, subject and text, joined by '|'.
                        viste.Add(((Label)Ambiente.Campo(f, "lblFrom")).Text + "|" + ((Label)Ambiente.Campo(f, "lblSubj")).Text + "|" + ((TextBox)Ambiente.Campo(f, "lblTxt")).Text);
                        Ui.Clicca(f, "btnChiudi");
                    }
                });

                Assert.Equal("Consorzio Esempio|Aggiornamento del servizio|Da lunedi' il servizio sara' sospeso dalle 2 alle 4." + Environment.NewLine + "Grazie per la collaborazione.", viste[0]);
                Assert.StartsWith("Farmacia in provincia di MI|Prenotazione ritiro|", viste[1]);
                Assert.False(letta_prima_del_poll);
                Assert.True(relay.controlla_validita_messaggio("1"));
                Assert.True(relay.controlla_validita_messaggio("2"));
            }
        }

        [Fact]
        public void ModalitaRelay_DatiDalServerLocale_LaComunicazioneSiChiudeQuandoRisposta()
        {
            using (new Banca(porta_relay: 8878, farmacia_relay: "F0003"))
            {
                Banca.Giacenza("F0001", Minsan, "00002");
                // Empty code and a wrong licence. In relay mode the final assertion expects
                // Program.Conf.CodiceFarmacia to have become F0003.
                Ambiente.Conf("", "sbagliata").modalita = 1;
                string[] righe = null;
                bool chiusa = false;

                Ui.Esegui(() =>
                {
                    FormCercaProd fc = new FormCercaProd(Program.Conf.licenza);
                    Cerca(fc, Minsan);

                    LeggiWfar lw = new LeggiWfar("", "", new Messaggi());
                    Ambiente.Chiama(lw, "contatta_server");
                    Ui.Attendi(() => Application.OpenForms.OfType<FormComunicazione>().Any());
                    // risposta data altrove: il server locale la segnala e la finestra si chiude
                    Banca.Chiedi("F0003", "BDRM|1|0");
                    Ui.Attendi(() => !Application.OpenForms.OfType<FormComunicazione>().Any());
                    chiusa = true;
                }, f =>
                {
                    if (f is FormDisponibilita && righe == null && Griglia(f).Rows.Count == 1)
                    {
                        righe = Righe(f);
                        f.BeginInvoke(new Action(f.Close));
                    }
                });

                Assert.Equal("F0003", Program.Conf.CodiceFarmacia);
                // One row, for F0001's stock, which reached this search through the local server.
                Assert.Equal(new[] { "Farmacia 1||6.8" }, righe);
                Assert.True(chiusa);
            }
        }

        [Fact]
        public void Avvio_InviaIlMagazzino_ScriveIlLog_SuonaLaComunicazione()
        {
            using (Banca banca = new Banca())
            {
                // le impostazioni fornite, con i dati di F0003 che ha una comunicazione in arrivo
                string home = Path.Combine(Ambiente.Dati, "home");
                string dati = Path.Combine(home, ".local", "share");
                Directory.CreateDirectory(dati);
                // Copies the shipped WinCalverex.xml into HOME/.local/share with F0003's code and
                // licence, a 5 s poll and debug logging on.
                File.WriteAllText(Path.Combine(dati, "WinCalverex.xml"), File.ReadAllText(Path.Combine(Banca.Cartella, "..", "..", "..", "src", "WinCalverex.xml"))
                    .Replace("<CodiceFarmacia></CodiceFarmacia>", "<CodiceFarmacia>F0003</CodiceFarmacia>").Replace("<licenza></licenza>", "<licenza>" + Banca.Licenza("F0003") + "</licenza>")
                    .Replace("<normal_sleep>30000", "<normal_sleep>5000").Replace("<debug_log>false", "<debug_log>true"));
                // One record plus the end marker.
                File.WriteAllText(Path.Combine(dati, "UFImag.dat"), "10000001100003\r\n" + "#".PadRight(14) + "\r\n");
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinCalverex.exe") + "\"") { UseShellExecute = false };
                psi.EnvironmentVariables["HOME"] = home;
                // Removing XDG_DATA_HOME makes the child process use the HOME-based folder
                // prepared above, not the test folder.
                psi.EnvironmentVariables.Remove("XDG_DATA_HOME");
                Process p = Process.Start(psi);
                try
                {
                    // checksum: cifre del codice (1+1+1) e della quantita' (3 pezzi inviati come 2)
                    Ui.Attendi(() => Banca.Chiedi("F0003", "BDMT|F0003")[0] == "5" && banca.Consegnati("F0003") == 1);
                    // la finestra della comunicazione suona: il programma resta aperto (la prenotazione
                    // arriva solo al controllo seguente, 5 s dopo)
                    Thread.Sleep(2000);
                    Assert.False(p.HasExited);
                    Assert.Contains("invia_magazzino", File.ReadAllText(Path.Combine(dati, "ufittf.log")));
                }
                finally
                {
                    // Kills the process so it never outlives the test.
                    if (!p.HasExited)
                        p.Kill();
                }
            }
        }

        [Fact]
        public void Disponibilita_SiRiapreDoveEraStataChiusa()
        {
            using (new Banca())
            {
                Banca.Giacenza("F0002", Minsan, "00002");
                Ambiente.Conf("F0001", Banca.Licenza("F0001"));
                Form prima = null;
                Point aperta = Point.Empty;

                Ui.Esegui(() =>
                {
                    FormCercaProd fc = new FormCercaProd(Program.Conf.licenza);
                    Cerca(fc, Minsan);
                    Cerca(fc, Minsan);
                }, f =>
                {
                    if (!(f is FormDisponibilita) || Griglia(f).Rows.Count != 1)
                        return;
                    if (prima == null)
                    {
                        prima = f;
                        // Moves the first availability window to (30, 40) and closes it. The
                        // second search must open a new window at the same point.
                        f.BeginInvoke(new Action(() => { f.Location = new Point(30, 40); f.Close(); }));
                    }
                    else if (f != prima && aperta.IsEmpty)
                    {
                        aperta = f.Location;
                        f.BeginInvoke(new Action(f.Close));
                    }
                });

                Assert.Equal(new Point(30, 40), aperta);
            }
        }

        // la pagina di f disegnata dal suo printDoc su una bitmap: "disegnata" se e' una sola e ha
        // qualcosa sopra, altrimenti cosa non va
        static string Pagina(Form f)
        {
            try
            {
                using (Bitmap b = new Bitmap(850, 1100))
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    // A page of 850 by 1100 with 100-pixel margins on the left and top.
                    PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), new PageSettings());
                    // Calls the print document's OnPrintPage directly, with no printer.
                    Ambiente.Chiama(Ambiente.Campo(f, "printDoc"), "OnPrintPage", e);
                    if (e.HasMorePages)
                        return "piu' pagine";
                    // Any pixel that is not white counts as drawn.
                    for (int x = 0; x < b.Width; x++)
                        for (int y = 0; y < b.Height; y++)
                            if (b.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                                return "disegnata";
                    return "vuota";
                }
            }
            catch (Exception e)
            {
                // Returns the exception text, so the failed assertion shows it.
                return e.ToString();
            }
        }

        [Fact]
        public void Stampa_UnaPaginaPerDisponibilitaEComunicazione()
        {
            using (new Banca())
            {
                Banca.Giacenza("F0002", Minsan, "00002");
                Ambiente.Conf("F0001", Banca.Licenza("F0001"));
                List<string> pagine = new List<string>();

                Ui.Esegui(() =>
                {
                    Cerca(new FormCercaProd(Program.Conf.licenza), Minsan);
                    // Builds BDMS message fields as ASCII bytes. The text itself contains a '|'.
                    byte[][] par = new[] { "BDMS", "1", "Consorzio Esempio", "Avviso", "Testo|della comunicazione" }.Select(c => System.Text.Encoding.ASCII.GetBytes(c)).ToArray();
                    // The message window is printed without being shown.
                    pagine.Add(Pagina(new FormComunicazione(new Messaggio(par), 2, new Messaggi())));
                }, f =>
                {
                    // pagine.Count == 0 picks the first availability window with one row.
                    if (f is FormDisponibilita && pagine.Count == 0 && Griglia(f).Rows.Count == 1)
                        f.BeginInvoke(new Action(() => { pagine.Add(Pagina(f)); f.Close(); }));
                });

                Assert.Equal(new[] { "disegnata", "disegnata" }, pagine);
            }
        }

        [Fact]
        public void Appunti_CodiceMostrato_CancellaEIncolla()
        {
            Ambiente.Conf("F0001", "x");
            List<string> campo = new List<string>();

            Ui.Esegui(() =>
            {
                // The clipboard already holds a code when the form opens. The first value expected
                // is that code, shown on Shown.
                Clipboard.SetText(Minsan);
                FormCercaProd fc = new FormCercaProd("x");
                fc.Shown += delegate
                {
                    campo.Add(fc.txtMinsan.Text);
                    Ambiente.Chiama(fc, "btnRm_Click", null, EventArgs.Empty);
                    campo.Add(fc.txtMinsan.Text);
                    Ambiente.Chiama(fc, "btnPaste_Click", null, EventArgs.Empty);
                    campo.Add(fc.txtMinsan.Text);
                    // Text that is not a code must leave the field unchanged when pasted, as the
                    // last expected value shows.
                    Clipboard.SetText("ABC");
                    Ambiente.Chiama(fc, "btnPaste_Click", null, EventArgs.Empty);
                    campo.Add(fc.txtMinsan.Text);
                    fc.posso_chiudere = true;
                    fc.Close();
                };
                fc.ShowDialog();
            }, f => { });

            Assert.Equal(new[] { Minsan, "", Minsan, Minsan }, campo);
        }
    }
}
