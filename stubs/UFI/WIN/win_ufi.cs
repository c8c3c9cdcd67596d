// Sostituto della libreria client UFI (non disponibile): connessione alla banca dati secondo
// ../shared/protocol.md. Si collega a $UFI_SERVER quando e' impostata, altrimenti all'host dato.
using System;
using System.IO;
using System.Net.Sockets;

namespace UFI.WIN
{
    public class win_ufi
    {
        public bool Connesso;
        public string err_msg = "";
        public byte[][] Par = new byte[0][];

        TcpClient client;
        NetworkStream stream;
        StreamReader reader;

        public win_ufi(string host, int porta)
        {
        }

        // apre il socket (un errore qui lancia l'eccezione al chiamante) e fa il login con il codice farmacia
        public void ConOpen(string host, int porta, string codice)
        {
            ConClose();
            string server = Environment.GetEnvironmentVariable("UFI_SERVER");
            client = new TcpClient(string.IsNullOrEmpty(server) ? host : server, porta);
            client.ReceiveTimeout = 30000;
            stream = client.GetStream();
            reader = new StreamReader(stream, util.latin1);
            Connesso = true;
            if (!inviaQuery("LOGIN|" + codice) || !ReadCommand())
            {
                string e = err_msg;
                ConClose();
                err_msg = e;
            }
        }

        public bool inviaQuery(string query)
        {
            if (!Connesso)
            {
                err_msg = "Non connesso";
                return false;
            }
            if (query.EndsWith("\n"))
                query = query.Substring(0, query.Length - 1);
            try
            {
                byte[] b = util.latin1.GetBytes(query + "\n");
                stream.Write(b, 0, b.Length);
                return true;
            }
            catch (Exception e)
            {
                ConClose();
                err_msg = e.Message;
                return false;
            }
        }

        // true su OK (i campi vanno in Par), false su ERR (il messaggio va in err_msg)
        public bool ReadCommand()
        {
            if (!Connesso)
            {
                err_msg = "Non connesso";
                return false;
            }
            string riga;
            try
            {
                riga = reader.ReadLine();
            }
            catch (IOException)
            {
                ConClose();
                err_msg = "Nessuna risposta dal server";
                return false;
            }
            if (riga == null)
            {
                ConClose();
                err_msg = "Connessione chiusa dal server";
                return false;
            }
            string[] campi = riga.Split('|');
            if (campi[0] == "OK")
            {
                Par = new byte[campi.Length - 1][];
                for (int i = 1; i < campi.Length; i++)
                    Par[i - 1] = util.latin1.GetBytes(campi[i]);
                return true;
            }
            err_msg = campi[0] == "ERR" ? riga.Substring(4) : "Risposta non valida: " + riga;
            return false;
        }

        // Par resta com'era: chi chiama legge i campi anche dopo la chiusura
        public void ConClose()
        {
            Connesso = false;
            if (client != null)
                client.Close();
            client = null;
        }

        // cerca i prodotti per nome: true se ne trova, le righe le legge poi FrmListProd
        public bool Cerca(string testo, int modo)
        {
            int n;
            if (!inviaQuery("CERCA|" + testo) || !ReadCommand())
                return false;
            return Par.Length > 0 && int.TryParse(util.bytearray_to_string(Par[0]), out n) && n > 0;
        }

        // archivio, tabella, regione e lock: la banca dati sostitutiva non ne ha bisogno
        public void ArcOpen(int archivio)
        {
        }

        public void TabOpen(int tabella)
        {
        }

        public void TabGetRegion()
        {
        }

        public void InitLock(string nome)
        {
        }

        public void CloseLock()
        {
        }
    }
}
