// Sostituto della banca dati delle farmacie ("banca dati", porta 8877) e del server TTF locale
// (relay), che non si possono avere. Parla ../shared/protocol.md: tiene in memoria la giacenza
// che ogni farmacia invia, ne calcola il checksum, risponde sulla disponibilita' con le distanze
// dalle posizioni dei soci, instrada richieste, risposte e comunicazioni, fa scadere le richieste
// senza risposta e cerca i prodotti per nome. Soci, prodotti e comunicazioni vengono dai file
// della cartella dati.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BancaDati
{
    class Socio
    {
        public string codice, licenza, nome, telefono, provincia, codmag;
        public double lat, lon;
        public bool posizione;
    }

    class Prodotto
    {
        public string minsan, nome, ditta;
    }

    class Richiesta
    {
        public string da, a, minsan, pezzi;
        public int stato = 2;       // 2 in coda, 3 consegnata, 4 no, 5 si, 1 scaduta o annullata
        public DateTime creata = DateTime.Now;
    }

    class Messaggio
    {
        public int id;
        public string dest, campi, risposta;
        public Richiesta ric;
        public bool consegnato;
    }

    public class Server
    {
        public const int Porta = 8877;
        static readonly Encoding latin1 = Encoding.GetEncoding(28591);

        Dictionary<string, Socio> soci = new Dictionary<string, Socio>();
        List<Prodotto> prodotti = new List<Prodotto>();
        List<Messaggio> messaggi = new List<Messaggio>();
        Dictionary<string, Dictionary<string, int>> giacenze = new Dictionary<string, Dictionary<string, int>>();
        Dictionary<string, int> caricamento = new Dictionary<string, int>();   // invio completo in corso: record ricevuti
        int attesa, porta_relay;
        string farmacia_relay;
        List<TcpListener> ascolto = new List<TcpListener>();
        List<TcpClient> clienti = new List<TcpClient>();

        public Server(string cartella, int attesa = 240, int porta_relay = 0, string farmacia_relay = null)
        {
            this.attesa = attesa;
            this.porta_relay = porta_relay;
            this.farmacia_relay = farmacia_relay;
            foreach (string[] c in Righe(cartella, "farmacie.txt", 8))
                soci[c[0]] = new Socio
                {
                    codice = c[0], licenza = c[1], nome = c[2], telefono = c[3], provincia = c[4], codmag = c[5],
                    posizione = c[6] != "" && c[7] != "",
                    lat = c[6] == "" ? 0 : double.Parse(c[6], CultureInfo.InvariantCulture),
                    lon = c[7] == "" ? 0 : double.Parse(c[7], CultureInfo.InvariantCulture)
                };
            foreach (string[] c in Righe(cartella, "prodotti.txt", 3))
                prodotti.Add(new Prodotto { minsan = c[0], nome = c[1], ditta = c[2] });
            foreach (string[] c in Righe(cartella, "comunicazioni.txt", 5))
                Accoda(c[0], c[1] + "|{0}|" + c[2] + "|" + c[3] + "|" + c[4], null);
        }

        static IEnumerable<string[]> Righe(string cartella, string file, int campi)
        {
            return File.ReadAllLines(Path.Combine(cartella, file), latin1).Where(r => r.Trim() != "").Select(r => r.Split(new[] { '|' }, campi));
        }

        public void Start()
        {
            Ascolta(Porta, false);
            if (porta_relay != 0)
                Ascolta(porta_relay, true);
        }

        public void Stop()
        {
            lock (this)
            {
                foreach (TcpListener l in ascolto)
                    l.Stop();
                foreach (TcpClient c in clienti)
                    c.Close();
            }
        }

        void Ascolta(int porta, bool relay)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, porta);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            ascolto.Add(l);
            Thread t = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = l.AcceptTcpClient();
                        lock (this)
                            clienti.Add(c);
                        new Thread(() => Servi(c, relay)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
            t.IsBackground = true;
            t.Start();
        }

        // una riga per messaggio; la connessione si chiude dopo un login rifiutato
        void Servi(TcpClient c, bool relay)
        {
            try
            {
                using (c)
                {
                    NetworkStream ns = c.GetStream();
                    StreamReader r = new StreamReader(ns, latin1);
                    string codice = null, riga;
                    while ((riga = r.ReadLine()) != null)
                    {
                        string risposta;
                        lock (this)
                        {
                            try
                            {
                                risposta = relay ? Relay(riga.Split('|')) : Esegui(ref codice, riga.Split('|'));
                            }
                            catch (Exception e)
                            {
                                risposta = "ERR|Richiesta non valida: " + e.Message;
                            }
                        }
                        byte[] b = latin1.GetBytes(risposta + "\n");
                        ns.Write(b, 0, b.Length);
                        if (!relay && codice == null)
                            break;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (this)
                clienti.Remove(c);
        }

        string Esegui(ref string codice, string[] c)
        {
            if (codice == null)
            {
                if (c[0] == "LOGIN" && soci.ContainsKey(c[1]))
                {
                    codice = c[1];
                    return "OK";
                }
                return "ERR|Accesso non autorizzato";
            }
            Socio io = soci[codice];
            switch (c[0])
            {
                case "BDMT":
                    int n;
                    return "OK|" + Checksum(c[1]) + "|" + (caricamento.TryGetValue(c[1], out n) ? n : 0);
                case "BDWG":
                    return Magazzino(io, c);
                case "BDCP":
                    if (c[1] == "1")
                        return Disponibilita(io, c[2], int.Parse(c[3]), c[4]);
                    return Richieste(io, c);
                case "BDUU":
                    return Aggiornamenti(io);
                case "BDRM":
                    return Risposta(io, int.Parse(c[1]), c[2]);
                case "CERCA":
                    return Cerca(c[1]);
            }
            return "ERR|Comando sconosciuto";
        }

        Dictionary<string, int> Giacenza(string codice)
        {
            if (!giacenze.ContainsKey(codice))
                giacenze[codice] = new Dictionary<string, int>();
            return giacenze[codice];
        }

        // somma delle cifre di codice e quantita' dei record con quantita' positiva
        int Checksum(string codice)
        {
            return Giacenza(codice).Where(kv => kv.Value > 0).Sum(kv => (kv.Key + kv.Value).Sum(ch => char.IsDigit(ch) ? ch - '0' : 0));
        }

        string Magazzino(Socio io, string[] c)
        {
            if (c[2] != io.licenza)
                return "ERR|Errore di autenticazione";
            Dictionary<string, int> mag = Giacenza(io.codice);
            if (c[1] == "A")
            {
                mag.Clear();
                caricamento[io.codice] = 0;
                return "OK";
            }
            for (int i = 3; i + 1 < c.Length; i += 2)
            {
                int q;
                if (c[i + 1] == "CCCCC")
                    mag.Remove(c[i]);
                else
                    mag[c[i]] = int.TryParse(c[i + 1], out q) ? q : 0;
            }
            int n = int.Parse(c[1]);
            if (n == 0)
                caricamento.Remove(io.codice);
            else if (caricamento.ContainsKey(io.codice))
                caricamento[io.codice] = n;
            return "OK|" + Checksum(io.codice);
        }

        static double Distanza(Socio a, Socio b)
        {
            if (!a.posizione || !b.posizione)
                return 0;
            double r = Math.PI / 180;
            double h = Math.Pow(Math.Sin((b.lat - a.lat) * r / 2), 2) + Math.Cos(a.lat * r) * Math.Cos(b.lat * r) * Math.Pow(Math.Sin((b.lon - a.lon) * r / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(h));
        }

        string Disponibilita(Socio io, string minsan, int pezzi, string licenza)
        {
            if (licenza != io.licenza)
                return "ERR|Errore di autenticazione";
            List<Socio> altri = soci.Values.Where(s => s.codice != io.codice).ToList();
            var trovate = altri.Where(s => giacenze.ContainsKey(s.codice) && giacenze[s.codice].ContainsKey(minsan) && giacenze[s.codice][minsan] >= pezzi)
                .Select(s => new { s, km = Distanza(io, s) }).OrderBy(x => x.km == 0 ? double.MaxValue : x.km).ToList();
            var elencate = trovate.Take(20).ToList();
            Prodotto p = prodotti.FirstOrDefault(x => x.minsan == minsan);
            StringBuilder sb = new StringBuilder();
            sb.Append("OK|" + elencate.Count + "|" + altri.Count(s => giacenze.ContainsKey(s.codice)) + "|" + io.codmag + "|" + (p == null ? "" : p.nome)
                + "|" + io.provincia + "|" + minsan + "|" + trovate.Count + "|" + altri.Count);
            foreach (var x in elencate)
            {
                // nome e telefono solo per il proprio magazzino: agli altri li rivela il si' a una richiesta
                bool mio = x.s.codmag == "**" || x.s.codmag == io.codmag && x.s.codmag != "  ";
                sb.Append("\nOK|" + x.s.codice + "|" + x.s.provincia + "|" + giacenze[x.s.codice][minsan] + "|" + x.s.codmag + "|" + (mio ? x.s.nome : "")
                    + "|" + (mio ? x.s.telefono : "") + "|" + (x.km == 0 ? "0" : x.km.ToString("0.0", CultureInfo.InvariantCulture)));
            }
            return sb.ToString();
        }

        void Accoda(string dest, string formato, Richiesta ric)
        {
            int id = messaggi.Count + 1;
            messaggi.Add(new Messaggio { id = id, dest = dest, campi = formato.Replace("{0}", id.ToString()), ric = ric });
        }

        // una richiesta aperta senza si' o no entro l'attesa scade
        Richiesta Aggiorna(Richiesta r)
        {
            if ((r.stato == 2 || r.stato == 3) && (DateTime.Now - r.creata).TotalSeconds > attesa)
                r.stato = 1;
            return r;
        }

        string Richieste(Socio io, string[] c)
        {
            string minsan = c[2], pezzi = c[3];
            Func<Richiesta, bool> mia = r => r.da == io.codice && r.minsan == minsan && r.pezzi == pezzi;
            switch (c[1])
            {
                case "2":
                    Socio dest;
                    if (!soci.TryGetValue(c[4], out dest) || dest == io)
                        return "ERR|Farmacia sconosciuta";
                    Prodotto p = prodotti.FirstOrDefault(x => x.minsan == minsan);
                    string nome = p == null ? minsan : p.nome;
                    Accoda(dest.codice, "BDCP|Richiesta di " + nome + "|{0}|" + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + "|" + pezzi + "|Farmacia in provincia di " + io.provincia
                        + "|Avete disponibili " + pezzi + " pezzi di " + nome + " (" + minsan + ")?", new Richiesta { da = io.codice, a = dest.codice, minsan = minsan, pezzi = pezzi });
                    return "OK";
                case "3":
                    Messaggio m = messaggi.LastOrDefault(x => x.ric != null && x.ric.a == c[4] && mia(x.ric));
                    if (m == null)
                        return "ERR|Richiesta sconosciuta";
                    if (Aggiorna(m.ric).stato == 5)
                        return "OK|5|" + soci[m.ric.a].nome + "|" + soci[m.ric.a].telefono;
                    return "OK|" + m.ric.stato;
                case "4":
                    foreach (Messaggio x in messaggi.Where(x => x.ric != null && c.Skip(4).Contains(x.ric.a) && mia(x.ric)))
                        if (Aggiorna(x.ric).stato == 2 || x.ric.stato == 3)
                            x.ric.stato = 1;
                    return "OK";
            }
            return "ERR|Comando sconosciuto";
        }

        // il messaggio piu' vecchio non ancora consegnato; una richiesta scaduta o annullata non si consegna piu'
        string Aggiornamenti(Socio io)
        {
            foreach (Messaggio m in messaggi.Where(x => x.dest == io.codice && !x.consegnato))
            {
                if (m.ric != null && Aggiorna(m.ric).stato != 2)
                    continue;
                if (m.ric != null)
                    m.ric.stato = 3;
                m.consegnato = true;
                return "OK|" + m.campi;
            }
            return "OK|0";
        }

        // 1 si', 2 no, altro (0 letto o "Non rispondo") chiude la richiesta senza risposta
        string Risposta(Socio io, int id, string n)
        {
            Messaggio m = messaggi.FirstOrDefault(x => x.id == id && x.dest == io.codice);
            if (m == null)
                return "ERR|Messaggio sconosciuto";
            m.risposta = n;
            if (m.ric != null && (Aggiorna(m.ric).stato == 2 || m.ric.stato == 3))
                m.ric.stato = n == "1" ? 5 : n == "2" ? 4 : 1;
            return "OK";
        }

        // prodotti il cui nome contiene, in ordine, ogni pezzo del testo separato da '/'
        string Cerca(string testo)
        {
            string[] pezzi = testo.ToUpper().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            List<Prodotto> l = prodotti.Where(p =>
            {
                int i = 0;
                foreach (string s in pezzi)
                {
                    i = p.nome.ToUpper().IndexOf(s, i);
                    if (i < 0)
                        return false;
                    i += s.Length;
                }
                return true;
            }).ToList();
            return "OK|" + l.Count + string.Concat(l.Select(p => "\nOK|" + p.minsan + "|" + p.nome + "|" + p.ditta));
        }

        // server TTF locale della farmacia farmacia_relay
        string Relay(string[] c)
        {
            if (c[0] == "DATI")
                return "OK|" + farmacia_relay + "|" + soci[farmacia_relay].licenza;
            if (c[0] == "MSG")
            {
                Messaggio m = messaggi.FirstOrDefault(x => x.id.ToString() == c[1] && x.dest == farmacia_relay);
                bool chiuso = m != null && (m.risposta != null || m.ric != null && Aggiorna(m.ric).stato != 2 && m.ric.stato != 3);
                return "OK|" + (chiuso ? "1" : "0");
            }
            return "ERR|Comando sconosciuto";
        }
    }
}
