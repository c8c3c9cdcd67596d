/*
 * Tests the rules behind shared stock data: each test writes a fixture for one management system,
 * chosen through Program.Conf, and calls LeggiWfar's private methods through Ambiente.Chiama.
 * Reads return a Hashtable from a nine-digit code to a five-character quantity, or null when the
 * data does not count as complete. The remaining tests check the checksum, the differences written
 * to the spool file and the ordering of search results.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using WinCalverex;

namespace WinCalverex.Tests
{
    // le regole su cui poggia la condivisione del magazzino
    public class RegoleMagazzinoTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a freshly configured
        /// reader.
        /// </summary>
        LeggiWfar lw;

        public RegoleMagazzinoTests()
        {
            // The environment is configured before the reader is constructed, so the reader is
            // built on top of that setup.
            Ambiente.Conf("F0001", "x");
            lw = new LeggiWfar("x", "F0001", new Messaggi());
        }

        Hashtable Leggi()
        {
            return (Hashtable)Ambiente.Chiama(lw, "leggi_magazzino");
        }

        /// <summary>
        /// Takes alternating key/value pairs, e.g. Mag("a","1","b","2") gives {a:1, b:2}. An odd
        /// count fails on kv[i + 1], and a repeated key fails in Hashtable.Add.
        /// </summary>
        static Hashtable Mag(params string[] kv)
        {
            Hashtable h = new Hashtable();
            for (int i = 0; i < kv.Length; i += 2)
                h.Add(kv[i], kv[i + 1]);
            return h;
        }

        [Fact]
        public void Farma3_LeggeFinoAlCancelletto_SaltaMinsanZero_PrimoDuplicato()
        {
            // Five records yield three keys. The all-zero code is skipped, the second 012345678
            // loses to the first (00003), and the non-numeric quantity "abc" is expected to read
            // as 00000.
            Ambiente.ScriviFarma3("01234567800003", "00000000000009", "01234567800007", "11111111100abc", "22222222200001");
            Hashtable h = Leggi();
            Assert.Equal(3, h.Count);
            Assert.Equal("00003", h["012345678"]);
            Assert.Equal("00000", h["111111111"]);

            // senza il record '#' il magazzino letto non vale
            string p = Path.Combine(Ambiente.Dati, "UFImag.dat");
            File.WriteAllText(p, "01234567800003\r\n");
            Assert.Null(Leggi());

            // '#' troncato: dopo i tentativi non vale, e il file aperto in esclusiva resta libero
            File.WriteAllText(p, "01234567800003\r\n#");
            Assert.Null(Leggi());
            // Padding '#' to the full 14-character record width makes the read valid again. The
            // read succeeding right after the truncated case shows the file was released.
            File.WriteAllText(p, "01234567800003\r\n" + "#".PadRight(14) + "\r\n");
            Assert.Equal("00003", Leggi()["012345678"]);
        }

        [Fact]
        public void Wingesfar_TieneSoloIlCodiceMagazzino()
        {
            string dir = Path.Combine(Ambiente.Dati, "wgf");
            Directory.CreateDirectory(Path.Combine(dir, "dat", "mag"));
            // gestionale 0 takes the binary layout under path/dat/mag/filmag. CodMag 1 keeps only
            // records whose code starts with "01", so the "02" record is dropped.
            Program.Conf.gestionale = 0;
            Program.Conf.path = dir;
            Program.Conf.CodMag = 1;

            MemoryStream ms = new MemoryStream();
            // The file starts with a 1024-byte zeroed block, then each record is a four-byte
            // prefix and an 80-byte space-filled body. The body holds the code at offset 0 and the
            // quantity at offset 74.
            ms.Write(new byte[1024], 0, 1024);
            foreach (string r in new[] { "01123456789", "02987654321", "01555555555" })
            {
                byte[] corpo = Enumerable.Repeat((byte)' ', 80).ToArray();
                Encoding.ASCII.GetBytes(r).CopyTo(corpo, 0);
                Encoding.ASCII.GetBytes(r == "01555555555" ? "00004" : "00002").CopyTo(corpo, 74);
                ms.Write(new byte[] { 0, 80, 0, 0 }, 0, 4);
                ms.Write(corpo, 0, corpo.Length);
            }
            // Two zero bytes end the record list.
            ms.Write(new byte[] { 0, 0 }, 0, 2);
            File.WriteAllBytes(Path.Combine(dir, "dat", "mag", "filmag"), ms.ToArray());

            Hashtable h = Leggi();
            Assert.Equal(2, h.Count);
            Assert.Equal("00002", h["123456789"]);
            Assert.Equal("00004", h["555555555"]);

            // un record piu' lungo del buffer: la lettura finisce dopo i tentativi, senza valere
            ms.SetLength(ms.Length - 2);
            ms.Write(new byte[] { 5, 0, 0, 0 }, 0, 4);
            ms.Write(new byte[1280], 0, 1280);
            File.WriteAllBytes(Path.Combine(dir, "dat", "mag", "filmag"), ms.ToArray());
            // h starts non-null, so Assert.Null proves Leggi itself returned null. The background
            // thread keeps a hang from blocking the test run past the 40-second join.
            h = new Hashtable();
            Thread t = new Thread(() => h = Leggi()) { IsBackground = true };
            t.Start();
            Assert.True(t.Join(40000), "la lettura non finisce");
            Assert.Null(h);
        }

        [Fact]
        public void Farmaconsult_LeggeSoloLaParteAggiunta()
        {
            string dir = Path.Combine(Ambiente.Dati, "fc");
            Directory.CreateDirectory(dir);
            // gestionale 2 reads ttf.mag in the configured path.
            Program.Conf.gestionale = 2;
            Program.Conf.path = dir;
            string p = Path.Combine(dir, "ttf.mag");

            File.WriteAllText(p, "12345678900003\r\n98765432100001\r\n");
            Hashtable h = Leggi();
            Assert.Equal(2, h.Count);

            // After the append, 123456789 takes the new 00000 while 987654321 keeps 00001 from the
            // earlier read.
            File.AppendAllText(p, "12345678900000\r\n");
            h = Leggi();
            Assert.Equal("00000", h["123456789"]);
            Assert.Equal("00001", h["987654321"]);

            // file piu' corto: si rilegge dall'inizio
            File.WriteAllText(p, "55555555500002\r\n");
            h = Leggi();
            Assert.Equal("00002", h["555555555"]);
        }

        [Fact]
        public void Checksum_LimitaA2SenzaPartecipazione()
        {
            Hashtable m = Mag("000000012", "00003", "000000034", "00001", "000000056", "00000");
            // The expected totals match each code's digit sum plus its quantity, with 3 capped to
            // 2 and the zero-quantity item adding nothing. With participation set, the 3 counts in
            // full: 14 instead of 13.
            Assert.Equal(1 + 2 + 2 + 3 + 4 + 1, (int)Ambiente.Chiama(lw, "check_checksum", m));
            Program.Conf.partecipa_1000farmacie = 1;
            Assert.Equal(1 + 2 + 3 + 3 + 4 + 1, (int)Ambiente.Chiama(lw, "check_checksum", m));
        }

        [Fact]
        public void Spool_NuoviVariatiLimitatiRimossi_RiusaLoSlotInviato()
        {
            string p = Path.Combine(Ambiente.Dati, "UFIList.dat");
            File.WriteAllText(p, "00000000000001\n");

            Hashtable vecchio = Mag("111111111", "00001", "222222222", "00005", "333333333", "00002");
            Hashtable nuovo = Mag("111111111", "00003", "222222222", "00007", "444444444", "00001");
            Assert.True((bool)Ambiente.Chiama(lw, "inserisci_differenze_spool", vecchio, nuovo));

            string s = File.ReadAllText(p);
            // Four 15-character lines show the existing line was overwritten rather than added to.
            Assert.Equal(4 * 15, s.Length);
            // Lines are sorted because their order follows Hashtable enumeration.
            string[] righe = s.TrimEnd('\n').Split('\n').OrderBy(r => r).ToArray();
            Assert.Equal(new[] { "11111111100002", "22222222200002", "333333333CCCCC", "44444444400001" }, righe);

            File.Delete(p);
        }

        [Fact]
        public void Comparatore_MagazzinoPoiVicinanzaPoiProvinciaPoiGiacenza()
        {
            dati_cerca lontano_stesso_mag = new dati_cerca("b", "PV", 1, "07", "", "", 50, "MI", "07");
            dati_cerca vicino_mia_prov = new dati_cerca("d", "MI", 1, "03", "", "", 5, "MI", "07");
            dati_cerca vicino_giac2 = new dati_cerca("a", "PV", 2, "03", "", "", 5, "MI", "07");
            dati_cerca vicino_giac1 = new dati_cerca("e", "PV", 1, "03", "", "", 5, "MI", "07");
            dati_cerca ignoto = new dati_cerca("c", "MI", 2, "03", "", "", 0, "MI", "07");
            dati_cerca bianchi = new dati_cerca("f", "MI", 1, "  ", "", "", 0, "MI", "  ");

            List<dati_cerca> l = new List<dati_cerca> { ignoto, vicino_giac1, bianchi, vicino_giac2, lontano_stesso_mag, vicino_mia_prov };
            l.Sort(new DatiCercaComparer());
            // b matches the own stock code 07 and comes first. d, a and e are at distance 5, with
            // d in the own province and a ahead of e by quantity. c, with distance 0, sorts after
            // them, and f, with blank codes, comes last.
            Assert.Equal("bdaecf", string.Concat(l.Select(d => d.uname)));
            Assert.Equal("0", bianchi.stesso_codmag);
            Assert.Equal("1", new dati_cerca("g", "PV", 1, "**", "", "", 0, "MI", "07").stesso_codmag);
        }
    }
}
