using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace WinCalverex
{
    /// <summary>
    /// Client of the local relay ("server TTF locale"): one connection per call, one line per
    /// message, "OK|..." or "ERR|...". errore holds why a call failed.
    /// </summary>
    class TtfClient
    {
        string indirizzo;
        int porta;
        public string cod_farmacia;
        public string licenza;
        public string errore = "";

        public TtfClient(string indirizzo, int porta)
        {
            this.indirizzo = indirizzo;
            this.porta = porta;
        }

        // codice farmacia e licenza della farmacia servita dal server locale
        public bool scarica_dati()
        {
            string[] campi = chiedi("DATI");
            if (campi == null || campi.Length < 3)
                return false;
            cod_farmacia = campi[1];
            licenza = campi[2];
            return true;
        }

        // true quando il messaggio ha avuto risposta, e' stato annullato o e' scaduto
        public bool controlla_validita_messaggio(string idmsg)
        {
            string[] campi = chiedi("MSG|" + idmsg);
            return campi != null && campi.Length > 1 && campi[1] == "1";
        }

        string[] chiedi(string query)
        {
            try
            {
                using (TcpClient client = new TcpClient(indirizzo, porta))
                {
                    client.ReceiveTimeout = 30000;
                    Encoding latin1 = Encoding.GetEncoding(28591);
                    NetworkStream ns = client.GetStream();
                    byte[] b = latin1.GetBytes(query + "\n");
                    ns.Write(b, 0, b.Length);
                    string riga = new StreamReader(ns, latin1).ReadLine();
                    if (riga == null)
                    {
                        errore = "connessione chiusa";
                        return null;
                    }
                    string[] campi = riga.Split('|');
                    if (campi[0] != "OK")
                    {
                        errore = riga.StartsWith("ERR|") ? riga.Substring(4) : riga;
                        return null;
                    }
                    return campi;
                }
            }
            catch (SocketException e)
            {
                errore = e.ErrorCode.ToString();
            }
            catch (IOException e)
            {
                errore = e.Message;
            }
            return null;
        }
    }
}
