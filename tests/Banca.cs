using System;
using System.IO;
using System.Linq;
using UFI;
using UFI.WIN;

namespace WinCalverex.Tests
{
    // la banca dati sostitutiva ospitata nel processo di test, nuova per ogni test
    class Banca : IDisposable
    {
        public static readonly string Cartella = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "BancaDati", "dati"));
        BancaDati.Server s;

        public Banca(int attesa = 240, int porta_relay = 0, string farmacia_relay = null)
        {
            s = new BancaDati.Server(Cartella, attesa, porta_relay, farmacia_relay);
            s.Start();
        }

        public void Dispose()
        {
            s.Stop();
        }

        // quanti messaggi la banca dati ha consegnato alla farmacia codice
        public int Consegnati(string codice)
        {
            int n = 0;
            foreach (object m in (System.Collections.IEnumerable)Ambiente.Campo(s, "messaggi"))
                if ((string)Ambiente.Campo(m, "dest") == codice && (bool)Ambiente.Campo(m, "consegnato"))
                    n++;
            return n;
        }

        public static string Licenza(string codice)
        {
            return File.ReadAllLines(Path.Combine(Cartella, "farmacie.txt")).First(r => r.StartsWith(codice + "|")).Split('|')[1];
        }

        // una query come farmacia codice: i campi dopo OK, oppure "ERR" e il messaggio
        public static string[] Chiedi(string codice, string query)
        {
            win_ufi c = new win_ufi("", 0);
            c.ConOpen("127.0.0.1", 8877, codice);
            c.inviaQuery(query);
            bool ok = c.ReadCommand();
            c.ConClose();
            return ok ? c.Par.Select(util.bytearray_to_string).ToArray() : new[] { "ERR", c.err_msg };
        }

        public static void Giacenza(string codice, string minsan, string qta)
        {
            Chiedi(codice, "BDWG|0|" + Licenza(codice) + "|" + minsan + "|" + qta);
        }
    }
}
