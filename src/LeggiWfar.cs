/*
 * Keeps a remote server's copy of a local stock table in step with the table read from disk on a
 * worker thread, and shows the messages the server sends back. start() reads the stock through one
 * of three file readers chosen by Program.Conf.gestionale, sends the whole table when a digit-sum
 * checksum differs from the server's, and afterwards writes only changed records to a
 * 15-byte-per-record spool file that invia_record_spool sends and marks as done. Connection state
 * (conn, with its reply fields in conn.Par) and ufi_checksum are shared by every method, so each
 * exchange is connect, send, read reply, disconnect. Between rounds contatta_server sends queued
 * answers and asks the server for messages, which are shown as FormComunicazione windows.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using UFI;
using UFI.WIN;
using System.Reflection;

namespace WinCalverex
{
    /// <summary>
    /// Worker object driven by start(); none of its fields are locked except commQueue, so all
    /// methods other than the three display routines are meant to run on the single thread that
    /// called start().
    /// </summary>
    class LeggiWfar
    {
        /// <summary>
        /// Sent as the third field of every BDWG request, both in spool records and in full-stock
        /// batches.
        /// </summary>
        string licenza = null;
        /// <summary>
        /// Sent with the BDMT request that asks the server for its checksum and record count.
        /// </summary>
        string codice_letto = null;
        /// <summary>
        /// Current connection; connetti_server replaces it with a new object on every connection
        /// attempt, and the last reply stays readable in conn.Par.
        /// </summary>
        win_ufi conn = null;
        /// <summary>
        /// Server-side checksum of the stock; -1 means unknown and makes start() ask for it again
        /// with BDMT. error_sleep resets it to -1, and each accepted spool record overwrites it
        /// with the number in the server's reply.
        /// </summary>
        int ufi_checksum = -1;
        /// <summary>
        /// Shared with the FormComunicazione windows; contatta_server and visualizzaDisponibilita
        /// lock it while they pick or send an answer.
        /// </summary>
        Messaggi commQueue;
        /// <summary>
        /// Last stock table compared against; null until the first successful read, then replaced
        /// by each newer table once its differences are spooled.
        /// </summary>
        Hashtable current_mag = null;
        /// <summary>
        /// Message handed from contatta_server to the display thread it starts; the thread reads
        /// this field, not a parameter.
        /// </summary>
        Messaggio msg_arrivato = null;
        /// <summary>
        /// Last display thread started; it is a background thread, so it does not keep the process
        /// alive.
        /// </summary>
        Thread t;

        // a differenza di farma3 dove c'è il checksum, farmaconsult non ha modo clean e veloce di verificare le variazioni
        // quindi viene mantenuto in memoria il magazzino e viene inviato completo ma con il lavoro già eseguito
        Hashtable farmaconsult_cur_mag = null;
        /// <summary>
        /// Byte offset in the leggi_magazzino_farmaconsult file up to which 16-byte records have
        /// already been merged into farmaconsult_cur_mag; reset to 0 when the file shrinks or a
        /// record has no line end.
        /// </summary>
        long farmaconsult_posizione_file = 0;

        /// <summary>
        /// Raised before slow steps (stock reads, checksum, spool work, server contact) and paired
        /// with StopWaiting after them.
        /// </summary>
        public event EventHandler Waiting;
        public event EventHandler StopWaiting;
        /// <summary>
        /// Raised once when the server answers "Errore di autenticazione"; the worker thread then
        /// sleeps in one-hour steps for good.
        /// </summary>
        public event EventHandler StatusBlocked;

        /// <summary>
        /// Only stores the arguments; no connection or file access happens until start() is called.
        /// </summary>
        public LeggiWfar(
            string licenza,
            string codice_letto,
            Messaggi commQueue
            )
        {
            DirAppend.Log("LeggiWfar");
            this.codice_letto = codice_letto;
            this.licenza = licenza;
            this.commQueue = commQueue;
        }

        /// <summary>
        /// Main loop of the worker thread; it never returns once configuration is valid. Order: get
        /// the server's checksum, flush any spool left over, read the stock, send it all if the
        /// checksums differ, then loop on incremental differences until a spool pass sends
        /// something, which starts a new round. Every exception is swallowed and the outer loop
        /// starts over after error_sleep. Nothing runs if the configured software has no path or port.
        /// </summary>
        internal void start()
        {
            DirAppend.Log("start");
            // nrec lives outside the loop, so invia_magazzino receives the record count from the
            // most recent call of chiedi_ufi_checksum, even in rounds that skip the BDMT request.
            int curmagdim,
                nrec = 0,
                num_errori = 0;

            // eventualmente elimino il file dei record da inviare, perchè potrebbero essere ormai superati
            delete_record_spool();

            // Each software code needs its own setting: 0 and 2 need a data path, 1 needs porta.
            // Any other value, or an empty setting, makes start() return at once without doing
            // anything.
            if ((Program.Conf.gestionale == 0 && Program.Conf.path != "") || (Program.Conf.gestionale == 1 && Program.Conf.porta != "") || (Program.Conf.gestionale == 2 && Program.Conf.path != ""))
            {
                while (true)
                {
                    try
                    {
                        // The checksum is asked only when unknown; after a round ended by accepted
                        // spool records, ufi_checksum already holds the value from the server's
                        // last reply.
                        if (ufi_checksum == -1)
                        {
                            connetti_server();
                            // Returns -1 on any failed or malformed reply; the out count is
                            // meaningful only when the result is not -1.
                            ufi_checksum = chiedi_ufi_checksum(out nrec);
                            disconnetti_server();
                            if (ufi_checksum == -1)
                            {
                                // non sono riuscito a chiedere il checksum
                                error_sleep();
                                continue;
                            }
                        }

                        // Spool records left from the previous round are sent before any stock is
                        // read; the return is the number of records the server accepted, or -1 on
                        // failure.
                        int nr_invio = invia_record_spool();
                        disconnetti_server();

                        if (nr_invio == -1)
                        {
                            num_errori++;
                            // Counts consecutive failures; on the eleventh the spool is emptied so
                            // the loop stops retrying the same records, and num_errori starts
                            // again from 0.
                            if (num_errori > 10)
                            {
                                // qualcosa ha sbagliato, molti tentativi di invio... eliminiamo il file
                                delete_record_spool();
                                num_errori = 0;
                                normal_sleep();
                            }
                            else
                            {
                                error_sleep();
                            }
                            continue;
                        }
                        num_errori = 0;

                        // quando ha fatto tutti gli invii del file a disposizione (1 o +) esce e va a cercare se ci sono differenze col precedente invio
                        do
                        {
                            // Reads the stock only when no table is held yet, so a new round after
                            // spool sends keeps the table already compared, and loops with
                            // normal_sleep until a reader returns a table.
                            if (current_mag == null)
                            {
                                if (Waiting != null)
                                    Waiting(this, new EventArgs());
                                current_mag = leggi_magazzino();
                                if (StopWaiting != null)
                                    StopWaiting(this, new EventArgs());
                            }
                            if (current_mag == null)
                                normal_sleep();
                        }
                        while (current_mag == null);

                        if (Waiting != null)
                            Waiting(this, new EventArgs());
                        // Both sides use the same digit sum of code and capped stock, so equal
                        // numbers mean the server already holds this table and the full send is
                        // skipped.
                        curmagdim = check_checksum(current_mag);
                        if (ufi_checksum != curmagdim)
                        {
                            // allora invio magazzino completo
                            connetti_server();
                            // On failure error_sleep also sets ufi_checksum to -1, so the next
                            // round asks BDMT again before retrying the full send.
                            if (!invia_magazzino(current_mag, nrec))
                            {
                                disconnetti_server();
                                error_sleep();
                                continue;
                            }
                            else
                            {
                                disconnetti_server();
                            }
                        }

                        // ok, adesso lavoro completamente incrementale
                        if (StopWaiting != null)
                            StopWaiting(this, new EventArgs());
                        while (true)
                        {
                            if (Waiting != null)
                                Waiting(this, new EventArgs());
                            // Each pass reads the stock fresh; for leggi_magazzino_farmaconsult
                            // this returns a copy of the cached table, so new_mag and current_mag
                            // are never the same object.
                            Hashtable new_mag = leggi_magazzino();
                            if (StopWaiting != null)
                                StopWaiting(this, new EventArgs());

                            if (new_mag == null)
                            {
                                normal_sleep();
                            }
                            else
                            {
                                if (Waiting != null)
                                    Waiting(this, new EventArgs());
                                // The method either returns true or throws, so current_mag always
                                // advances to new_mag here; a throw skips this and lands in the
                                // outer catch.
                                if (inserisci_differenze_spool(current_mag, new_mag))
                                {
                                    current_mag = new_mag;
                                }

                                // invia_record_spool leaves the connection it opened, so it is
                                // closed right after.
                                nr_invio = invia_record_spool();
                                disconnetti_server();

                                if (StopWaiting != null)
                                    StopWaiting(this, new EventArgs());

                                if (nr_invio == -1)
                                {
                                    num_errori++;
                                    if (num_errori > 10)
                                    {
                                        // qualcosa ha sbagliato, molti tentativi di invio... eliminiamo il file
                                        delete_record_spool();
                                        num_errori = 0;
                                        normal_sleep();
                                    }
                                    else
                                    {
                                        error_sleep();
                                    }
                                }
                                else
                                {
                                    // è stata accettata almeno 1 riga di magazzino, ricominciamo a chiedere un'altra tornata
                                    if (nr_invio > 0)
                                        break; // ricomincia a chiedere un'altra tornata

                                    // Nothing was in the spool to send: wait, then check with the
                                    // server for pending answers and messages before reading the
                                    // stock again.
                                    normal_sleep();
                                    if (Waiting != null)
                                        Waiting(this, new EventArgs());
                                    contatta_server(); // supponiamo che sia bassa la possibilità di cose in arrivo, quindi contattiamoc ogni tanto, dando un po' di tempo, piuttosto che provare ogni volta che ud magazzino effettivamente cambia
                                    if (StopWaiting != null)
                                        StopWaiting(this, new EventArgs());
                                }
                            }
                        }
                    }
                    catch
                    {
                        // un errore che si ripete non fa girare il ciclo a vuoto
                        error_sleep();
                    }
                }
            }
        }

        /// <summary>
        /// Empties the spool rather than deleting it; any failure is logged and otherwise ignored,
        /// so start() goes on with whatever the file holds.
        /// </summary>
        private void delete_record_spool()
        {
            DirAppend.Log("delete_record_spool");
            try
            {
                string record_spool_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\UFIList.dat";
                if (File.Exists(record_spool_path))
                {
                    // FileMode.Create truncates the existing file to zero length; the using block
                    // only closes the handle again.
                    using (File.Open(record_spool_path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        // no, non si fa una mazza.....
                    }
                }
            }
            catch
            {
                DirAppend.Log("delete_record_spool non riuscito");
                // no, non si fa una mazza.....
            }
        }

        /// <summary>
        /// Sends at most one pending answer, then asks for messages with BDUU and acts on the
        /// reply's first field: BDCP blocks this thread in visualizzaDisponibilita, BDMS and BDPR
        /// are shown on a new background thread, and any other reply is ignored.
        /// </summary>
        private void contatta_server()
        {
            // se qualcosa non va si cerca di ricontattarlo... mah, speriamo di non andare in loop
            string desiderio,
                    dommini,
                    idmsg,
                    desc,
                    data;

            string nmsg;

            connetti_server();

            // prima di tutto via all'invio di eventuali risposte in sospeso
            lock (commQueue)
            {
                Messaggio m = null;
                try
                {
                    // An InvalidOperationException from the queue is treated the same as having no
                    // pending answer.
                    m = commQueue.risposte_da_inviare();
                }
                catch (System.InvalidOperationException)
                {
                }

                if (m != null)
                {
                    // Whatever the outcome, the connection is closed and opened again, so the
                    // following BDUU request starts on a fresh connection.
                    if (conn.inviaQuery(m.risposta_to_str(false)))
                    {
                        if (!conn.ReadCommand())
                        {
                            // riprovo la connessione perchè faccio subito update del risposta_to_str
                            disconnetti_server();
                            connetti_server();
                        }
                        else
                        {
                            // The flag is cleared only after the server's reply is read; otherwise
                            // the answer stays pending for the next call.
                            m.risposta_da_inviare_al_server = false;
                            // riprovo la connessione perchè faccio subito update del risposta_to_str
                            disconnetti_server();
                            connetti_server();
                        }
                    }
                    else
                    {
                        // riprovo la connessione perchè faccio subito update del risposta_to_str
                        disconnetti_server();
                        connetti_server();
                    }
                }
            }

            // chiedo aggiornamenti di sistema: UFI Messages
            conn.inviaQuery("BDUU|0|" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n");
            if (!conn.ReadCommand())
            {
                disconnetti_server();
                return;
            }
            // The connection is closed before conn.Par is examined; the branches below read the
            // fields of the reply just received.
            disconnetti_server();
            // A BDCP reply is expected to have seven fields; fields 1 to 6 are passed to Messaggio
            // by their names, whose constructor order differs from the field order.
            if (UFI.util.bytearray_to_string(conn.Par[0]) == "BDCP")
            {
                desiderio = UFI.util.bytearray_to_string(conn.Par[1]);
                idmsg = UFI.util.bytearray_to_string(conn.Par[2]); // numero del messaggio
                data = UFI.util.bytearray_to_string(conn.Par[3]); // data di richiesta
                nmsg = UFI.util.bytearray_to_string(conn.Par[4]);
                dommini = UFI.util.bytearray_to_string(conn.Par[5]);
                desc = UFI.util.bytearray_to_string(conn.Par[6]); // testo messaggio

                // visualizzaDisponibilita runs on this thread and shows a modal dialog, so the
                // stock loop waits until the user closes it.
                msg_arrivato = new Messaggio(desiderio, idmsg, dommini, data, nmsg, desc);
                visualizzaDisponibilita(msg_arrivato);
            }
            else if (UFI.util.bytearray_to_string(conn.Par[0]) == "BDMS")
            {
                // Messaggio parses the raw reply fields itself; the form runs on its own thread so
                // the stock loop continues meanwhile.
                msg_arrivato = new Messaggio(conn.Par);
                t = new Thread(new ThreadStart(VisualizzaComunicazione));
                t.IsBackground = true;
                t.Start();
            }
            else if (UFI.util.bytearray_to_string(conn.Par[0]) == "BDPR")
            {
                msg_arrivato = new Messaggio(conn.Par);
                t = new Thread(new ThreadStart(VisualizzaPrenotazione));
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>
        /// Queues the request and, unless suono is 3, shows a confirmation window in the
        /// lower-right corner of the screen; the form keeps its own max_wait of 240. If the form did
        /// not already record an answer, Yes and No become si_disp and
        /// no_disp. The answer is sent, and on failure it is marked for contatta_server to send
        /// again.
        /// </summary>
        private void visualizzaDisponibilita(Messaggio msg)
        {
            DirAppend.Log("visualizzaDisponibilita");
            // The message is queued before any window, so with suono equal to 3 it is only queued
            // and no answer is sent from here.
            commQueue.aggiungi_messaggio(msg);
            // potrebbe essere scomodo avere finestre 'modall' che tolgono visualizzazione a tutto! NO RIPENSANDOCI è UTILE
            if (Program.Conf.suono != 3)
            {
                FormComunicazione f = new FormComunicazione(msg, Program.Conf.suono, commQueue);
                // Puts the form flush with the lower-right corner of the primary working area; for
                // a 1920x1040 area and a 300x200 form the location is (1620, 840).
                f.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Width - f.Size.Width, Screen.PrimaryScreen.WorkingArea.Height - f.Size.Height);

                DialogResult r = f.ShowDialog();
                string opzione;

                // questa parte viene eseguita solo se la finestra di dialogo chiude normalmente
                lock (commQueue)
                {
                    // riconnettiamo: contatta_server ha gia' chiuso la connessione
                    connetti_server();
                    // An answer already stored on the message by the form is kept; if the dialog
                    // result is neither Yes nor No the stored value is left as it is and sent as
                    // such.
                    if (msg.risposta == RispostaMessaggio.non_inviata)
                    {
                        if (r == DialogResult.Yes)
                        {
                            // ha scorte
                            msg.risposta = RispostaMessaggio.si_disp;
                        }
                        else if (r == DialogResult.No)
                        {
                            // non ha scorte
                            msg.risposta = RispostaMessaggio.no_disp;
                        }
                    }

                    // The same string form is used by contatta_server when it sends pending
                    // answers.
                    opzione = msg.risposta_to_str(false);
                    if (!conn.inviaQuery(opzione))
                    {
                        // se l'invio non riesce lo segno per ritentare
                        msg.risposta_da_inviare_al_server = true;
                    }
                    else
                    {
                        if (!conn.ReadCommand())
                        {
                            // lo segno per ritentare, altrimenti lo considero inviato
                            msg.risposta_da_inviare_al_server = true;
                        }
                    }
                }
                disconnetti_server();
            }
        }

        /// <summary>
        /// Thread body for BDPR messages: queues msg_arrivato and, unless suono is 3, shows it
        /// modally; unlike visualizzaDisponibilita no answer is sent here.
        /// </summary>
        private void VisualizzaPrenotazione()
        {
            DirAppend.Log("VisualizzaPrenotazione");
            commQueue.aggiungi_messaggio(msg_arrivato);
            if (Program.Conf.suono != 3)
            {
                FormComunicazione f = new FormComunicazione(msg_arrivato, Program.Conf.suono, commQueue);
                f.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - f.Size.Width, Screen.PrimaryScreen.WorkingArea.Height - f.Size.Height);
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Thread body for BDMS messages; same steps as VisualizzaPrenotazione and likewise sends
        /// nothing to the server.
        /// </summary>
        private void VisualizzaComunicazione()
        {
            DirAppend.Log("VisualizzaComunicazione");

            commQueue.aggiungi_messaggio(msg_arrivato);
            if (Program.Conf.suono != 3)
            {
                FormComunicazione f = new FormComunicazione(msg_arrivato, Program.Conf.suono, commQueue);
                f.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - f.Size.Width, Screen.PrimaryScreen.WorkingArea.Height - f.Size.Height);
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Does not return until a connection is open; an existing open connection is reused as is.
        /// </summary>
        internal void connetti_server()
        {
            Console.WriteLine("Connessione al server");
            if (conn != null && conn.Connesso)
                return;
            do
            {
                try
                {
                    // A new win_ufi is built on every attempt, so the previous object and its
                    // reply fields are dropped.
                    conn = new win_ufi("data.pharmanet.example", 8877);
                    conn.ConOpen("data.pharmanet.example", 8877, Program.Conf.CodiceFarmacia);
                    // A refused access waits an hour before the next attempt; other failed opens
                    // retry at once.
                    if (!conn.Connesso && conn.err_msg == "Accesso non autorizzato")
                    {
                        big_error_sleep();
                    }
                }
                catch
                {
                    // Also resets ufi_checksum to -1 through error_sleep, so start() asks for the
                    // server checksum again afterwards.
                    error_sleep();
                }
            }
            while (!conn.Connesso);
            Console.WriteLine("Connessione stabilita");
        }

        /// <summary>
        /// Called before a retry after a refused connection and, in endless loops, after an
        /// authentication error, which stops the worker for good.
        /// </summary>
        private void big_error_sleep()
        {
            DirAppend.Log("big_error_sleep");
            System.Threading.Thread.Sleep(3600000); // 3600 x 1000 = 1 ora... che se ne facciano una ragione
        }

        // questa routine inserisce le differenze dei due magazzini nel file di spool, senza bloccare lo spool stesso
        private bool inserisci_differenze_spool(Hashtable old_mag, Hashtable new_mag)
        {
            // Collects changed, new and removed codes between the two tables, caps their stock
            // like check_checksum does, and writes each into a free 15-byte slot of the spool, or
            // appends it; returns true or throws on file errors.
            DirAppend.Log("inserisci_differenze_spool");
            // creiamo l'elenco dei record da inviare al server
            Hashtable da_trasmettere = new Hashtable();

            // metodo 1) abbiamo le differenze che potrebbero essere di nuovo minsan o variazioni di scorta
            IDictionaryEnumerator o_en = new_mag.GetEnumerator();
            // The names are crossed: o_en walks new_mag and n_en walks old_mag, as the loops below
            // use them.
            IDictionaryEnumerator n_en = old_mag.GetEnumerator();
            string o_str,
                   n_key,
                   n_val;
            int packmag_valid,
                val;

            // Values are compared as raw strings before capping, so "00005" changing to "00007"
            // still spools a record even though both are sent as "00002".
            while (o_en.MoveNext())
            {
                n_key = (string)o_en.Key;
                n_val = (string)o_en.Value;

                // Non-numeric stock goes as "00000"; above 2 it goes as "00002" unless
                // Program.Conf.partecipa_1000farmacie is non-zero. For example a new code with
                // "00012" and the setting at 0 is spooled as "00002".
                if (!old_mag.ContainsKey(n_key))
                {
                    // il record non esiste
                    // verifichiamo che il valore della giacenza sia un numer
                    if (!Int32.TryParse(n_val, out packmag_valid))
                        n_val = "00000";
                    else if (packmag_valid > 2 && Program.Conf.partecipa_1000farmacie == 0)
                        n_val = "00002";

                    da_trasmettere.Add(n_key, n_val);
                }
                else
                {
                    o_str = (string)old_mag[n_key];
                    // Example: old "00001" and new "00000" gives a record with "00000", which
                    // tells the server the stock is now zero.
                    if (n_val != o_str)
                    {
                        // verifichiamo che il valore della giacenza sia un numero
                        if (!Int32.TryParse(n_val, out val))
                            n_val = "00000";
                        else if (val > 2 && Program.Conf.partecipa_1000farmacie == 0)
                            n_val = "00002";

                        da_trasmettere.Add(n_key, n_val);
                    }
                }
            }

            // metodo 2) ora aggiungiamo i record che non ci sono più
            while (n_en.MoveNext())
            {
                n_key = (string)n_en.Key;
                if (!new_mag.ContainsKey(n_key))
                {
                    // Codes missing from the new table are sent with the marker value "CCCCC"
                    // instead of a number.
                    da_trasmettere.Add(n_key, "CCCCC");
                }
            }

            DirAppend.Log("inserisci_differenze_spool da trasmettere: " + da_trasmettere.Count.ToString());
            // No file is opened when nothing changed.
            if (da_trasmettere.Count == 0)
                return true;

            // abbiamo creato la nostra lista da trasmettere, adesso la inseriamo nel file di spool, attenzione che va escluso il 'vecchio' slot del file di spool dal trasmettere doppio
            string record_spool_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\UFIList.dat";

            // FileShare.ReadWrite lets the file be opened while another handle to it is open;
            // OpenOrCreate makes a new empty spool if none exists.
            using (FileStream fs = File.Open(record_spool_path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                n_en = da_trasmettere.GetEnumerator();
                byte[] buf;
                long curpos,
                     nextpos;
                int vv = 0;

                while (n_en.MoveNext())
                {
                    // The default target is the end of the file, which means append when no free
                    // slot is found.
                    nextpos = fs.Seek(0, SeekOrigin.End);
                    fs.Seek(0, SeekOrigin.Begin);
                    // Scans from the start in 15-byte steps for the first slot whose code was
                    // zeroed by invia_record_spool; the scan is repeated for every record, so
                    // earlier writes in this call are seen.
                    while (true)
                    {
                        curpos = fs.Seek(0, SeekOrigin.Current);
                        buf = new byte[15];
                        if (fs.Read(buf, 0, 15) == 15)
                        {
                            // Only slots whose first nine characters are all zeros are reused; a
                            // trailing partial slot shorter than 15 bytes ends the scan.
                            if (util.bytearray_to_string(buf).StartsWith("000000000"))
                            {
                                nextpos = curpos;
                                break;
                            }
                        }
                        else
                            break;
                    }

                    // Each record is 9 bytes of code, 5 bytes of stock and one newline, which is
                    // the layout invia_record_spool reads back.
                    fs.Seek(nextpos, SeekOrigin.Begin);
                    buf = new byte[9];
                    util.string_to_bytearray((String)n_en.Key, ref buf);
                    fs.Write(buf, 0, 9);
                    buf = new byte[5];
                    util.string_to_bytearray((String)n_en.Value, ref buf);
                    fs.Write(buf, 0, 5);
                    buf = new byte[1];
                    util.string_to_bytearray("\n", ref buf);
                    fs.Write(buf, 0, 1);
                    Console.WriteLine((String)n_en.Key + " " + vv++);
                }
            }
            DirAppend.Log("inserisci_differenze_spool fine");
            return true; // inserite correttamente
        }

        // questa rotuine prende i messaggi da trasmettere, se ci sono, e li trasmette... e quando ha finito torna
        private int invia_record_spool()
        {
            // Walks the spool from the start, sends every record whose code is not all zeros as
            // one BDWG request, zeroes the code of each accepted record, and returns how many were
            // accepted; -1 means a read, send or reply failed, and 0 is also returned when the
            // file is missing.
            Console.WriteLine("invia_record_spool");
            string record_spool_path;
            int n = 0;
            // spostandomi all'inizio del file apro i record uno alla volta, li invio, se invio ok allora setto minsan a 0 che dovrebbe corrispondere all'esatta lunghezza
            record_spool_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\UFIList.dat";

            if (File.Exists(record_spool_path))
            {
                DirAppend.Log("invia_record_spool");
                using (FileStream fs = File.Open(record_spool_path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Seek(0, SeekOrigin.Begin);

                    while (true)
                    {
                        long curpos = fs.Seek(0, SeekOrigin.Current);
                        byte[] temp = new byte[9];
                        int read = fs.Read(temp, 0, 9);
                        // A clean end of file at a record boundary is the normal exit, returning
                        // the count sent so far.
                        if (read == 0)
                        {
                            // fine file di record, torniamo normalmente
                            return n;
                        }
                        else if (read != 9)
                        {
                            // abbiamo letto qualcosa di sbagliato
                            return -1;
                        }
                        string minsan = util.bytearray_to_string(temp);

                        temp = new byte[5];
                        // Only a zero-length read of the stock part is rejected; the stock field
                        // is then read as received.
                        read = fs.Read(temp, 0, 5);
                        if (read == 0)
                        {
                            return -1;
                        }
                        string qta = util.bytearray_to_string(temp);

                        // Skips the newline byte that ends every record.
                        read = fs.Read(temp, 0, 1);

                        if (minsan != "000000000")
                        {
                            // se fosse minsan=000000000 il record è stato letto, ma non da trasmettere, quindi rimane nel file e non lo si prende in considerazione
                            // prendiamo il record effettivo, lo trasmettiamo, se siamo andati a buon fine settiamo minsan a 000000000, perchè la dimensione è quella di tutti gli altri
                            connetti_server();
                            // One record per request: "BDWG|0|" followed by licenza, code and
                            // stock, each separated by "|".
                            if (!conn.inviaQuery("BDWG|0|" + licenza + "|" + minsan + "|" + qta))
                            {
                                return -1;
                            }

                            if (!conn.ReadCommand())
                            {
                                // An authentication error never returns: the status is announced
                                // and the thread sleeps forever.
                                if (conn.err_msg == "Errore di autenticazione")
                                {
                                    if (StatusBlocked != null)
                                        StatusBlocked(this, new EventArgs());
                                    while (true)
                                        big_error_sleep();
                                }
                                return -1;
                            }

                            // n counts only accepted records; records before a failure stay
                            // zeroed, records from the failure on stay pending.
                            n++;
                            // The reply's first field becomes the new server checksum; if it is
                            // not a number TryParse leaves ufi_checksum at 0 and the call reports
                            // failure.
                            if (!Int32.TryParse(util.bytearray_to_string(conn.Par[0]), out ufi_checksum))
                            {
                                return -1;
                            }

                            // salviamo la posizione attuale in cui siamo arrivati
                            long nextpos = fs.Seek(0, SeekOrigin.Current);

                            // spostiamoci all'inizio del record appena inviato
                            fs.Seek(curpos, SeekOrigin.Begin);
                            // rendiamo il minsan = 000000000
                            temp = new byte[9];
                            util.string_to_bytearray("000000000", ref temp);
                            // Overwrites only the 9-byte code, leaving the stock bytes;
                            // inserisci_differenze_spool later reuses the whole slot.
                            fs.Write(temp, 0, 9);

                            // torniamo al record successivo
                            fs.Seek(nextpos, SeekOrigin.Begin);
                        }
                    }
                }
            }

            // Reached only when the spool file does not exist.
            return 0;
        }

        private void error_sleep()
        {
            // Setting -1 forces start() to request the server checksum again before its next
            // full-stock decision.
            ufi_checksum = -1;
            Console.WriteLine("error_sleep");
            Thread.Sleep(Program.Conf.error_sleep);
        }

        /// <summary>
        /// Waits Program.Conf.normal_sleep milliseconds; unlike error_sleep it keeps ufi_checksum.
        /// </summary>
        private void normal_sleep()
        {
            Console.WriteLine("normal_sleep");
            Thread.Sleep(Program.Conf.normal_sleep);
        }

        private void disconnetti_server()
        {
            Console.WriteLine("disconnetti_server");
            // Keeps the conn object, so contatta_server can read the last reply's fields after
            // closing.
            if (conn != null && conn.Connesso)
                conn.ConClose();
        }

        // riconnettiti al server prima di chiamare questa funzione di richiesta
        private int chiedi_ufi_checksum(out int nrec)
        {
            // Expects exactly two numeric fields in the reply, the server checksum and its record
            // count; for a reply "1234|567" it returns 1234 with nrec 567. Any other shape or a
            // failed read returns -1.
            Console.WriteLine("chiedi_ufi_checksum");
            int res;
            nrec = 0;

            try
            {
                // The send result is not checked here; a failed send shows up as a failed
                // ReadCommand.
                conn.inviaQuery("BDMT|" + codice_letto);
                if (!conn.ReadCommand())
                    return -1;
            }
            catch
            {
                return -1;
            }

            // Spaces around the numbers are trimmed before parsing.
            if (!Int32.TryParse(util.bytearray_to_string(conn.Par[0]).Trim(), out res))
            {
                return -1;
            }
            // A reply with one field or with three or more fields is rejected even when the first
            // field parses.
            if (conn.Par.Length == 2)
            {
                if (!Int32.TryParse(util.bytearray_to_string(conn.Par[1]).Trim(), out nrec))
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }

            return res;
        }

        /// <summary>
        /// Sums every digit of the code and of the capped stock over entries whose stock is a
        /// positive number; order of entries does not matter since it is a plain sum.
        /// </summary>
        private int check_checksum(Hashtable current_mag)
        {
            Console.WriteLine("check_checksum");
            int ufi = 0;
            int packmag_valid = 0;

            // Example with the setting at 0: code "012345678" with stock "00007" is capped to
            // "00002" and adds 36 + 2 = 38; an entry with "00000" or "-0003" adds nothing.
            IDictionaryEnumerator en = current_mag.GetEnumerator();
            while (en.MoveNext())
            {
                string key = (string)en.Key;
                string val = (string)en.Value;

                if (!Int32.TryParse(val, out packmag_valid))
                    packmag_valid = 0;
                else if (packmag_valid > 2 && Program.Conf.partecipa_1000farmacie == 0)
                {
                    val = "00002";
                    packmag_valid = 2;
                }

                // Zero, negative and non-numeric stock leave the sum unchanged, matching the
                // entries invia_magazzino does not count.
                if (packmag_valid > 0)
                {
                    // calcoli il checksum come somma delle cifre del minsan e delle quantita'
                    for (int i = 0; i < key.Length; i++)
                    {
                        // solo le cifre: spazi e segni, che TryParse dei lettori accetta, non contano
                        if (Char.IsDigit(key[i]))
                            ufi += Int32.Parse(key[i].ToString());
                    }
                    for (int i = 0; i < val.Length; i++)
                    {
                        if (Char.IsDigit(val[i]))
                            ufi += Int32.Parse(val[i].ToString());
                    }
                }
            }

            return ufi;
        }

        /// <summary>
        /// Sends the table in batches of numero_record_trasmissione code/stock pairs, skipping the
        /// first ufi_nrec positive entries the server is taken to hold already, then resends the
        /// last enumerated entry with count 0 to mark the end. Returns false on any send or reply
        /// failure.
        /// </summary>
        private bool invia_magazzino(Hashtable current_mag, int ufi_nrec)
        {
            DirAppend.Log("invia_magazzino voci: " + current_mag.Count.ToString());
            Console.WriteLine("invia_magazzino");
            int nrec = 0;
            int n_rec_da_inviare;
            int num = 0;
            string k, v;
            string query = "";
            string last_minsan = "000000000";
            int packmag_valid;

            n_rec_da_inviare = Program.Conf.numero_record_trasmissione;
            // When the server holds nothing, or more records than exist locally, it is told to
            // reset ("BDWG|A|" plus licenza) and the send starts from the first entry.
            if (ufi_nrec == 0 || ufi_nrec > current_mag.Count)
            {
                // se lo spazio non c'è mandiamo in azzeramento magazzino
                if (!conn.inviaQuery("BDWG|A|" + licenza))
                {
                    return false;
                }
                if (!conn.ReadCommand())
                {
                    Console.WriteLine(conn.err_msg);
                    if (conn.err_msg == "Errore di autenticazione")
                    {
                        if (StatusBlocked != null)
                            StatusBlocked(this, new EventArgs());
                        while (true)
                            big_error_sleep();
                    }
                    return false;
                }
                ufi_nrec = 0;
            }

            // Entries are picked by position in the Hashtable's enumeration, so the skip by
            // ufi_nrec depends on that order.
            IDictionaryEnumerator en = current_mag.GetEnumerator();
            while (en.MoveNext())
            {
                k = (string)en.Key;
                v = (string)en.Value;
                last_minsan = k;
                if (!Int32.TryParse(v, out packmag_valid))
                {
                    v = "00000";
                    packmag_valid = 0;
                }
                else if (packmag_valid > 2 && Program.Conf.partecipa_1000farmacie == 0)
                {
                    v = "00002";
                }

                // Only positive stock is counted and sent; zero and non-numeric entries are passed
                // over, although the last one still becomes last_minsan.
                if (packmag_valid > 0)
                {
                    // ok addiciono
                    nrec++;
                    // Example with batch size 3, ufi_nrec 4 and 7 positive entries: entries 1 to 4
                    // are skipped and entries 5 to 7 go in one request sent when nrec is 7.
                    if (nrec > ufi_nrec)
                    {
                        query += "|" + k + "|" + v;
                        num++;
                        // With a batch size of 0 or less num never matches, so all pairs go in the
                        // single request after the loop.
                        if (num == n_rec_da_inviare)
                        {
                            // The licence is masked as *** in the log, while the pairs are logged
                            // in full.
                            DirAppend.Log("invio query: 'BDWG|" + nrec.ToString() + "|***" + query + "'");
                            if (!conn.inviaQuery("BDWG|" + nrec.ToString() + "|" + licenza + query))
                            {
                                Console.WriteLine("Errore invio query magazzino completo");
                                return false;
                            }
                            if (!conn.ReadCommand())
                            {
                                Console.WriteLine("Ufiserver risponde " + conn.err_msg);
                                if (conn.err_msg == "Errore di autenticazione")
                                {
                                    if (StatusBlocked != null)
                                        StatusBlocked(this, new EventArgs());
                                    while (true)
                                        big_error_sleep();
                                }
                                return false;
                            }
                            query = "";
                            num = 0;
                        }
                    }
                }
            }

            // Sends the remainder smaller than a full batch, with nrec as the running count of
            // positive entries.
            if (query != "")
            {
                if (!conn.inviaQuery("BDWG|" + nrec.ToString() + "|" + licenza + query))
                {
                    Console.WriteLine("Errore invio query magazzino completo");
                    return false;
                }
                if (!conn.ReadCommand())
                {
                    Console.WriteLine("Ufiserver risponde " + conn.err_msg);
                    if (conn.err_msg == "Errore di autenticazione")
                    {
                        if (StatusBlocked != null)
                            StatusBlocked(this, new EventArgs());
                        while (true)
                            big_error_sleep();
                    }
                    return false;
                }
            }

            // segno l'ultimo minsan con valore 0, in modo da far sapere al server il termine della comunicazione e cosa togliere
            if (last_minsan != "000000000" && current_mag.ContainsKey(last_minsan))
            {
                // The last enumerated code is sent once more with count 0 and its capped stock; it
                // is skipped only when the table was empty or the last code was all zeros.
                v = current_mag[last_minsan].ToString();

                if (!Int32.TryParse(v, out packmag_valid))
                {
                    v = "00000";
                    packmag_valid = 0;
                }
                else if (packmag_valid > 2 && Program.Conf.partecipa_1000farmacie == 0)
                {
                    v = "00002";
                }

                if (!conn.inviaQuery("BDWG|0|" + licenza + "|" + last_minsan + "|" + v))
                {
                    Console.WriteLine("Errore invio query magazzino completo");
                    return false;
                }
                if (!conn.ReadCommand())
                {
                    Console.WriteLine("Ufiserver risponde " + conn.err_msg);
                    if (conn.err_msg == "Errore di autenticazione")
                    {
                        if (StatusBlocked != null)
                            StatusBlocked(this, new EventArgs());
                        while (true)
                            big_error_sleep();
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks the reader by Program.Conf.gestionale; an unknown code or any exception gives
        /// null, which start() treats as "try again after normal_sleep".
        /// </summary>
        private Hashtable leggi_magazzino()
        {
            try
            {
                DirAppend.Log("leggi_magazzino");
                if (Program.Conf.gestionale == 0)
                {
                    return leggi_magazzino_wingesfar();
                }
                else if (Program.Conf.gestionale == 1)
                {
                    return leggi_magazzino_farma3();
                }
                else if (Program.Conf.gestionale == 2)
                {
                    return leggi_magazzino_farmaconsult();
                }
                else
                    return null;
            }
            catch
            {
                DirAppend.Log("leggi_magazzino non sono riuscito a leggere torno NULL");
                return null;
            }
        }

        /// <summary>
        /// Reads the UFImag.dat file held in the user's local application data folder as 16-byte
        /// records (9-byte code, 5-byte stock), stopping at a record beginning with '#'; reaching
        /// the end of the file without that marker returns null.
        /// </summary>
        private Hashtable leggi_magazzino_farma3()
        {
            Console.WriteLine("leggi_magazzino");
            DirAppend.Log("leggi_magazzino_farma3");
            Hashtable hs = new Hashtable();
            int nrec = 0;

            string packmag_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\UFImag.dat";
            int ntry = 0;
            FileStream fs = null;

            if (File.Exists(packmag_path))
            {
                // Opens with FileShare.None, retrying up to 200 times 20 ms apart, about 4
                // seconds, while another process has the file open.
                while (ntry < 200)
                {
                    try
                    {
                        fs = File.Open(packmag_path, FileMode.Open, FileAccess.Read, FileShare.None);
                    }
                    catch
                    {
                        ntry++;
                        Thread.Sleep(20);
                        continue;
                    }
                    break;
                }
                // When all 200 attempts failed, fs stays null and null is returned below.
                if (ntry < 200 && fs != null)
                {
                    long read = 0;

                    byte[] packmag_buf = new byte[1024];

                    while (true)
                    {
                        try
                        {
                            // read_record returns 0 at end of file, which the length check below
                            // turns into null, or throws after repeated short reads.
                            read = read_record(fs, 16, packmag_buf);
                        }
                        catch
                        {
                            // il file aperto in esclusiva va chiuso, o le letture seguenti non lo aprono
                            fs.Close();
                            throw;
                        }

                        // ok abbiamo letto tutto correttamente
                        if (read != 16)
                        {
                            Console.WriteLine("Non riesco a leggere il record read = " + read.ToString());
                            fs.Close();
                            return null;
                        }

                        nrec++;

                        if (packmag_buf[0] == '#')
                        {
                            fs.Close();
                            return hs;
                        }

                        // minsan
                        string minsan = "";
                        // The code is the first nine bytes; codes that are non-numeric or all
                        // zeros are skipped, and so are their stock bytes.
                        for (int i = 0; i < 9; i++)
                        {
                            minsan += util.byte_to_string(packmag_buf[i]);
                        }
                        string val;
                        int jr = 0;
                        int curmag = 0;
                        if (Int32.TryParse(minsan, out curmag))
                        {
                            if (curmag != 0)
                            {
                                val = "";
                                for (int i = 0; i < 5; i++)
                                {
                                    val += util.byte_to_string(packmag_buf[i + 9]);
                                }
                                if (!Int32.TryParse(val, out jr))
                                {
                                    val = "00000";
                                }

                                try
                                {
                                    // A repeated code makes Add throw; the first value is kept and
                                    // the repeat is only printed.
                                    hs.Add(minsan, val);
                                }
                                catch
                                {
                                    // overflow check index, vuol dire che il magazzino è stato modificato nel mentre
                                    Console.WriteLine("minsan:" + minsan + ", giac:" + val);
                                }
                            }
                        }
                    }
                }
                if (fs != null)
                {
                    try
                    {
                        fs.Close();
                    }
                    catch
                    {
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Reads the file dat\mag\filmag under Program.Conf.path: a 1024-byte header, then records
        /// each preceded by a 2-byte big-endian length and 2 more bytes; only records whose
        /// 2-character store code equals Program.Conf.CodMag are kept.
        /// </summary>
        private Hashtable leggi_magazzino_wingesfar()
        {
            DirAppend.Log("leggi_magazzino_wingesfar");
            Console.WriteLine("leggi_magazzino");
            Hashtable hs = new Hashtable();
            int nrec = 0;

            string packmag_path = Program.Conf.path + "\\dat\\mag\\filmag";
            if (File.Exists(packmag_path))
            {
                using (FileStream fs = File.Open(packmag_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long read = 0;

                    byte[] packmag_buf = new byte[1024];

                    // The header is read and discarded; an empty file gives null.
                    read = read_record(fs, 1024, packmag_buf);
                    if (read == 0)
                        return null;

                    while (true)
                    {
                        try
                        {
                            // A read that keeps failing after read_record's retries ends the read
                            // successfully with the codes collected so far.
                            read = read_record(fs, 2, packmag_buf);
                        }
                        catch
                        {
                            // probabilmente sincri su in corso oppure il record è stato cancellato ed è stato modificato
                            Console.WriteLine("Finito di leggere il magazzino (dim != 0), " + hs.Count.ToString());
                            return hs;
                        }
                        // Big-endian length: bytes 0x00 and 0x50 give 80.
                        int dim = (packmag_buf[0] << 8) + packmag_buf[1];
                        if (dim == 0)
                        {
                            // opss, siamo alla fine del testo e questo record era disabilitat, finisco con successo il magazzino
                            Console.WriteLine("Finito di leggere il magazzino (dim = 0), " + hs.Count.ToString());
                            return hs;
                        }

                        // leggo la dimensione del record successiva al 00 00
                        read = read_record(fs, 2, packmag_buf);

                        // ok abbiamo letto tutto correttamente
                        read = read_record(fs, dim, packmag_buf);
                        // The body is read into the 1024-byte buffer; a length above 1024 makes
                        // every Read attempt throw, so read_record ends by throwing and
                        // leggi_magazzino returns null.
                        if (read != dim)
                        {
                            Console.WriteLine("Non riesco a leggere il record read = " + read.ToString());
                            return null;
                        }

                        // checkmagazzino
                        string curcodmag = "";
                        // Body bytes 0-1 hold the store code as digits, e.g. "01" matches a CodMag
                        // of 1.
                        for (int i = 0; i < 2; i++)
                        {
                            curcodmag += util.byte_to_string(packmag_buf[i]);
                        }
                        int curmag = 0;
                        if (Int32.TryParse(curcodmag, out curmag))
                        {
                            if (curmag == Program.Conf.CodMag)
                            {
                                nrec++;

                                string minsan = "";
                                // Body bytes 2-10 hold the code and bytes 74-78 the stock;
                                // non-numeric stock becomes "00000" and a repeated code keeps its
                                // first value.
                                for (int i = 0; i < 9; i++)
                                {
                                    minsan += util.byte_to_string(packmag_buf[i + 2]);
                                }
                                int jr = 0;

                                if (Int32.TryParse(minsan, out jr))
                                {
                                    if (jr != 0)
                                    {
                                        string val = "";
                                        for (int i = 0; i < 5; i++)
                                        {
                                            val += util.byte_to_string(packmag_buf[i + 74]);
                                        }
                                        if (!Int32.TryParse(val, out jr))
                                        {
                                            val = "00000";
                                        }

                                        try
                                        {
                                            hs.Add(minsan, val);
                                        }
                                        catch
                                        {
                                            // overflow check index, vuol dire che il magazzino è stato modificato nel mentre
                                            Console.WriteLine("minsan:" + minsan + ", giac:" + val);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Merges only the 16-byte records appended since the last call into farmaconsult_cur_mag
        /// and returns a copy, so start() gets distinct tables to compare; later records for a code
        /// replace earlier values.
        /// </summary>
        private Hashtable leggi_magazzino_farmaconsult()
        {
            DirAppend.Log("leggi_magazzino_farmaconsult");
            // The cache lives for the whole object, so codes read once stay in it even after the
            // file is rewritten.
            if (farmaconsult_cur_mag == null)
            {
                farmaconsult_cur_mag = new Hashtable();
            }
            Console.WriteLine("leggi_magazzino");

            // The file is ttf.mag directly under Program.Conf.path; a missing file gives null.
            string packmag_path = Program.Conf.path + "\\ttf.mag";
            if (File.Exists(packmag_path))
            {
                using (FileStream fs = File.Open(packmag_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long read = 0;

                    byte[] packmag_buf = new byte[128];

                    long dimensione;
                    int codice_minsan;
                    int giacenza;

                    dimensione = 16;
                    int ntry = 0;
                    // When the file got shorter the flag keeps its initial true and the offset is
                    // reset, so the whole file is read again on top of the cached values.
                    bool magmodificato = true; // true va bene perchè se il file si è accorciato allora si considera cambiato...

                    // Length compared with the offset: empty or equal means unchanged and the
                    // cached copy is returned; longer means new records to read from the offset.
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(packmag_path);

                    // se file vuoto non c'è da cercare di modificare
                    if (fileInfo.Length == 0)
                    {
                        magmodificato = false;
                    }
                    else if (fileInfo.Length > farmaconsult_posizione_file)
                    {
                        magmodificato = true;
                    }
                    else if (fileInfo.Length == farmaconsult_posizione_file)
                    {
                        magmodificato = false;
                    }
                    else if (fileInfo.Length < farmaconsult_posizione_file)
                    {
                        // ha cambiato il valore del magazzino, rileggiamo il file dall'inizio
                        farmaconsult_posizione_file = 0;
                    }

                    if (magmodificato)
                    {
                        // Leaves the loop only on a zero-length read, which returns at once, or
                        // once ntry reaches 10; successful records do not count toward ntry.
                        while (ntry < 10)
                        {
                            // Example: with the offset at 96 and a 160-byte file, records at 96,
                            // 112, 128 and 144 are merged and the offset ends at 160.
                            fs.Seek(farmaconsult_posizione_file, SeekOrigin.Begin);
                            read = fs.Read(packmag_buf, 0, (int)dimensione);
                            if (read == 0)
                            {
                                // è vuoto, oppure è finito tutto il file
                                return farmaconsult_cur_mag.Clone() as Hashtable;
                            }

                            // e adesso vediamo quello che abbiamo letto
                            if (read != (int)dimensione)
                            {
                                System.Threading.Thread.Sleep(100); // aspettiamo un pochino... (10 volte max = 1 sec in totale)
                                fs.Seek(farmaconsult_posizione_file, SeekOrigin.Begin);
                                ntry++;
                                continue;
                            }
                            else if (packmag_buf[14] != 13 && packmag_buf[14] != 10 && packmag_buf[15] != 13 && packmag_buf[15] != 10)
                            {
                                // non è conforme al tracciato così come letto, torniamo all'inizio del file
                                farmaconsult_posizione_file = 0;
                                // A record is rejected only when neither byte 14 nor byte 15 is a
                                // CR or LF; from a count of 0 this allows exactly one more pass
                                // from the file start.
                                ntry += 9;
                            }
                            else
                            {
                                // The offset advances only past accepted records, so a short
                                // trailing record is read again next time.
                                farmaconsult_posizione_file += dimensione;

                                string minsan = "";
                                for (int i = 0; i < 9; i++)
                                {
                                    minsan += util.byte_to_string(packmag_buf[i]);
                                }

                                if (Int32.TryParse(minsan, out codice_minsan))
                                {
                                    if (codice_minsan != 0)
                                    {
                                        string val = "";
                                        for (int i = 0; i < 5; i++)
                                        {
                                            val += util.byte_to_string(packmag_buf[i + 9]);
                                        }
                                        if (!Int32.TryParse(val, out giacenza))
                                        {
                                            val = "00000";
                                        }

                                        try
                                        {
                                            // Existing codes are overwritten, so the latest record
                                            // in the file wins for each code.
                                            if (farmaconsult_cur_mag.ContainsKey(minsan))
                                            {
                                                farmaconsult_cur_mag[minsan] = val;
                                            }
                                            else
                                            {
                                                farmaconsult_cur_mag.Add(minsan, val);
                                            }
                                        }
                                        catch
                                        {
                                            // overflow check index, vuol dire che il magazzino è stato modificato nel mentre
                                            Console.WriteLine("minsan:" + minsan + ", giac:" + val);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached after ten failed attempts or for an unchanged file; the copy may hold
                // only the records merged so far.
                return farmaconsult_cur_mag.Clone() as Hashtable;
            }

            return null;
        }

        /// <summary>
        /// Reads exactly dim bytes from the current position, returning dim, or 0 at end of file; a
        /// short read or exception rewinds to the start position and retries after one second, up
        /// to 20 tries, then throws IOException.
        /// </summary>
        private static long read_record(FileStream fs, int dim, byte[] buf)
        {
            long read = 0;
            int ntry = 0;

            long pos = fs.Seek(0, SeekOrigin.Current);
            while (ntry < 20)
            {
                try
                {
                    read = fs.Read(buf, 0, dim);
                    // A single Read may return fewer bytes than asked while the file is being
                    // written, so partial reads are retried rather than continued.
                    if (read == 0 || read == dim)
                        return read;

                    ntry++;
                    // Twenty short reads take about 20 seconds before the throw.
                    Thread.Sleep(1000);
                    fs.Seek(pos, SeekOrigin.Begin);
                }
                catch
                {
                    // anche un'eccezione conta come tentativo, cosi' un errore che si ripete non
                    // blocca il thread
                    ntry++;
                    Thread.Sleep(1000);
                    fs.Seek(pos, SeekOrigin.Begin);
                    // ignora...
                }
            }
            DirAppend.Log("read_record impossibile leggere");
            throw new IOException("Impossibile leggere il record");
        }
    }
}
