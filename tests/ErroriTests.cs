using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace WinCalverex.Tests
{
    // i percorsi d'errore su cui poggiano le ricerche
    public class ErroriTests
    {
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
            Ambiente.Conf("F0001", "x");
            Assert.Equal(new[] { "Impossibile stabilire la connessione, verificare la configurazione o riprovare piu' tardi" }, Cerca("x"));

            Program.Conf.modalita = 1;
            string[] m = Cerca("x").ToArray();
            Assert.Single(m);
            Assert.StartsWith("Impossibile stabilire la connessione con il server locale", m[0]);
        }

        [Fact]
        public void DisponibilitaConRecordMalformato_ChiudeLaFinestra()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 8877);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            new Thread(() =>
            {
                using (TcpClient c = l.AcceptTcpClient())
                {
                    StreamReader r = new StreamReader(c.GetStream());
                    StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
                    r.ReadLine();
                    w.Write("OK\n");
                    r.ReadLine();
                    w.Write("OK|1|1|01|PRODOTTO|MI|" + LavoriTests.Minsan + "|1|4\nOK|F0002|MI|due|01|n|t|1.0\n");
                    r.ReadLine();
                }
            }) { IsBackground = true }.Start();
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
    }
}
