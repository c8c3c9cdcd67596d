/*
 * Sends one product request per entry in lst_dc to a remote service, then polls every five seconds
 * until each sent request reaches a final state, showing each row's progress on FormDisponibilita.
 * Every form update goes through fd.Invoke with a delegate matching a form method, so the form is
 * touched on its own thread. When modalita is 1, the pharmacy code is first fetched from a local
 * server through TtfClient. The entries' stato fields and the attese counter carry the progress
 * between the send phase and the polling loop. annulla_richieste sends a single cancel message
 * naming every entry.
 */
using System.Collections.Generic;
using UFI;
using UFI.WIN;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;

namespace WinCalverex
{
    class ChiediProdotto
    {
        /// <summary>
        /// Each entry's position is the row index passed to imposta_stato, and its stato is updated
        /// in place as replies arrive.
        /// </summary>
        List<dati_cerca> lst_dc;
        FormDisponibilita fd;
        string primario;
        int pezzi;

        /// <summary>
        /// These delegate types match the form's methods, so they can be passed to Control.Invoke
        /// together with their arguments.
        /// </summary>
        public delegate void frmRefreshTab(int num, string testo, Color color);
        public delegate void frmRefreshNum(int num);
        public delegate void frmOkReturn();
        public delegate void frmErrorReturn();
        public delegate void frmNascondi(List<dati_cerca> lst);

        public ChiediProdotto(FormDisponibilita fd, List<dati_cerca> lst_dc, string primario, int pezzi)
        {
            this.fd = fd;
            this.lst_dc = lst_dc;
            this.primario = primario;
            this.pezzi = pezzi;
        }

        /// <summary>
        /// Holds the count of requests still awaiting a final answer. It is set to lst_dc.Count
        /// after connecting, reduced by failed sends, and decremented once per final reply.
        /// </summary>
        public int attese;
        public void chiedi()
        {
            int errori;
            errori = 0;
            string s;
            // In mode 1 the local server supplies CodiceFarmacia. If it cannot be reached, the
            // method stops after the message.
            if (Program.Conf.modalita == 1)
            {
                TtfClient ttf = new TtfClient(Program.Conf.indirizzo_server_ttf_locale, Program.Conf.porta_server_ttf_locale);
                if (!ttf.scarica_dati())
                {
                    if (ttf.errore.Length > 4)
                        MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttf.errore + ".");
                    else
                        MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttf.errore + ".");
                    return;
                }
                Program.Conf.CodiceFarmacia = ttf.cod_farmacia;
            }

            win_ufi ufi = new win_ufi("banca-dati.example", 8877);

            try
            {
                // An exception here ends the method after the message. A connection that opens
                // without throwing but is not Connesso is handled below, where fd.return_error is
                // also called.
                ufi.ConOpen("banca-dati.example", 8877, Program.Conf.CodiceFarmacia);
            }
            catch
            {
                MessageBox.Show("Il collegamento non e' disponibile. Riprovare piu' tardi.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            attese = lst_dc.Count;

            if (!ufi.Connesso)
            {
                MessageBox.Show("Il collegamento non e' disponibile. Riprovare piu' tardi.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);

                frmErrorReturn fer = new frmErrorReturn(fd.return_error);
                fd.Invoke(fer);

                return;
            }

            // prima di scrivere gli stati restano solo le righe richieste, nell'ordine di lst_dc
            frmNascondi f = new frmNascondi(fd.nascondi);
            fd.Invoke(f, lst_dc);

            for (int con = 0; con < lst_dc.Count; con++)
            {
                dati_cerca d = lst_dc[con];
                // Marking the entry richiesta_preparata puts it in a non-final state, so the
                // polling loop will ask about it unless the send fails.
                d.stato = stato_richieste.richiesta_preparata;

                try
                {
                    // Fields are joined with '|': with primario "ABC", pezzi 3 and uname "u1" the
                    // message is "BDCP|2|ABC|3|u1".
                    ufi.inviaQuery("BDCP|2" + "|" + primario + "|" + pezzi + "|" + d.uname);
                }
                catch
                {
                    // An exception while sending stops all remaining sends and the polling. The
                    // connection is closed, and any error from closing is ignored.
                    MessageBox.Show("Il collegamento non e' disponibile. Riprovare piu' tardi.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    try
                    {
                        ufi.ConClose();
                    }
                    catch { }

                    return;
                }
                // A failed read counts as an error. The entry is marked richiesta_fallita, which
                // is a final state, so the polling loop skips it.
                if (!ufi.ReadCommand())
                {
                    errori++;
                   
                    frmRefreshTab frt = new frmRefreshTab(fd.imposta_stato);
                    fd.Invoke(frt, con, "richiesta fallita", Color.Red);
                    d.stato = stato_richieste.richiesta_fallita;
                }
                else
                {
                    frmRefreshTab frt = new frmRefreshTab(fd.imposta_stato);
                    fd.Invoke(frt, con, "richiesta inviata", Color.Black);
                }
            }

            try
            {
                ufi.ConClose();
            }
            catch { }

            // The method gives up only when every send failed. Partial failures continue: with 4
            // requests and 1 failure, attese becomes 3.
            if (lst_dc.Count == errori)
            {
                MessageBox.Show("Non e' stato possibile inviare le richieste", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);

                frmErrorReturn fer = new frmErrorReturn(fd.return_error);
                fd.Invoke(fer);

                return;
            }

            attese = attese - errori;

            frmRefreshNum frn = new frmRefreshNum(fd.refreshNum);
            fd.Invoke(frn, (attese));

            // Each pass waits five seconds and then reconnects. A ConOpen that throws skips the
            // pass, so the loop keeps retrying until attese reaches zero.
            while (attese != 0)
            {
                Thread.Sleep(5000);

                try
                {
                    ufi.ConOpen("banca-dati.example", 8877, Program.Conf.CodiceFarmacia);
                }
                catch
                {
                    continue;
                }

                if (ufi.Connesso)
                {
                    for (int con = 0; con < lst_dc.Count; con++)
                    {
                        dati_cerca d = lst_dc[con];

                        // Scaduta, ok, nok and fallita are the final states. Only entries outside
                        // them are asked again, so attese is decremented at most once per entry.
                        if (d.stato != stato_richieste.richiesta_scaduta && d.stato != stato_richieste.risposta_ok &&
                            d.stato != stato_richieste.risposta_nok &&
                            d.stato != stato_richieste.richiesta_fallita)
                        {
                            try
                            {
                                // The poll uses the same fields as the send, with 3 in place of 2
                                // in the second field.
                                ufi.inviaQuery("BDCP|3" + "|" + primario + "|" + pezzi + "|" + d.uname);
                            }
                            catch
                            {
                                // A send error skips only this entry. It is asked again on the
                                // next pass.
                                continue;
                            }

                            if (ufi.ReadCommand())
                            {
                                s = util.bytearray_to_string(ufi.Par[0]);
                                // The first reply parameter selects the new state. Values "1", "4"
                                // and "5" are final and decrement attese, "3" keeps waiting, and
                                // any other value leaves the entry unchanged so it is polled
                                // again.
                                switch (s)
                                {
                                    case "1":
                                        {
                                            d.stato = stato_richieste.richiesta_scaduta;
                                            frmRefreshTab frt = new frmRefreshTab(fd.imposta_stato);
                                            fd.Invoke(frt, con, "richiesta scaduta", Color.Red);
                                            attese--;
                                            break;
                                        }
                                    case "3":
                                        {
                                            d.stato = stato_richieste.richiesta_inviata;
                                            frmRefreshTab frt = new frmRefreshTab(fd.imposta_stato);
                                            fd.Invoke(frt, con, "attesa risposta", Color.Orange);
                                            break;
                                        }
                                    case "4":
                                        {
                                            d.stato = stato_richieste.risposta_nok;
                                            frmRefreshTab frt = new frmRefreshTab(fd.imposta_stato);
                                            fd.Invoke(frt, con, "prodotto non disponibile", Color.Red);
                                            attese--;
                                            break;
                                        }
                                    case "5":
                                        {
                                            d.stato = stato_richieste.risposta_ok;
                                            // For an available product the reply's second and
                                            // third parameters fill nome and telefono.
                                            d.nome = util.bytearray_to_string(ufi.Par[1]);
                                            d.telefono = util.bytearray_to_string(ufi.Par[2]);
                                            frmRefreshTab frt = new frmRefreshTab(fd.imposta_stato);
                                            fd.Invoke(frt, con, "prodotto disponibile", Color.Green);
                                            attese--;
                                            break;
                                        }
                                        default:
                                        break;
                                }
                            }
                        }
                    }
                    // ogni passaggio chiede tutte le richieste aperte e chiude una volta sola
                    try
                    {
                        // Closing is skipped when Connesso is false, and the next pass opens
                        // again.
                        ufi.ConClose();
                    }
                    catch { }
                }
            }

            // This is reached only after attese hits zero, meaning every sent request has a final
            // answer.
            frmOkReturn fok = new frmOkReturn(fd.ok_return);
            fd.Invoke(fok);
        }

        /// <summary>
        /// Sends one cancel message for all entries in lst_dc whatever their state. The reply is
        /// read but not inspected, and every exception is swallowed, so only the local-server
        /// message is ever shown.
        /// </summary>
        internal void annulla_richieste()
        {
            try
            {
                if (Program.Conf.modalita == 1)
                {
                    TtfClient ttf = new TtfClient(Program.Conf.indirizzo_server_ttf_locale, Program.Conf.porta_server_ttf_locale);
                    if (!ttf.scarica_dati())
                    {
                        if (ttf.errore.Length > 4)
                            MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttf.errore + ".");
                        else
                            MessageBox.Show("Impossibile stabilire la connessione con il server locale, controllare la configurazione, errore " + ttf.errore + ".");
                        return;
                    }
                    Program.Conf.CodiceFarmacia = ttf.cod_farmacia;
                }

                win_ufi ufi = new win_ufi("", 0);
                string names = "";

                ufi.ConOpen("banca-dati.example", 8877, Program.Conf.CodiceFarmacia);
                if (ufi.Connesso)
                {
                    foreach (dati_cerca d in lst_dc)
                    {
                        // With unames "a" and "b", names becomes "|a|b" and the message is
                        // "BDCP|4|primario|pezzi|a|b".
                        names = names + "|" + d.uname;
                    }
                    try
                    {
                        ufi.inviaQuery("BDCP|4" + "|" + primario + "|" + pezzi + names);
                        ufi.ReadCommand();
                    }
                    catch { }
                    ufi.ConClose();
                }
            }
            catch { }
        }
    }
}
