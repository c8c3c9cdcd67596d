/*
 * Gives the tests their own data folder and configuration, and reaches non-public members by
 * reflection. The static constructor runs once, on first use of the class. It points XDG_DATA_HOME
 * at a new temp folder and UFI_SERVER at loopback. Conf installs a Configurazione as the static
 * Program.Conf, so tests share global state; the assembly attribute turns off parallel test runs.
 * ScriviFarma3 writes the fixed-width stock file into that same folder.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using WinCalverex;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinCalverex.Tests
{
    // cartella dati propria dei test (LocalApplicationData) e chiamate ai membri privati
    static class Ambiente
    {
        /// <summary>
        /// The GUID suffix gives each test run a folder of its own, so files left by an earlier run
        /// are never read.
        /// </summary>
        public static readonly string Dati = Path.Combine(Path.GetTempPath(), "wincalverex-test-" + Guid.NewGuid().ToString("N"));

        static Ambiente()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Dati);
            Environment.SetEnvironmentVariable("UFI_SERVER", "127.0.0.1");
            Directory.CreateDirectory(Dati);
        }

        /// <summary>
        /// Only the listed fields are set, and the rest keep Configurazione's defaults. Each call
        /// replaces Program.Conf for all code that reads it afterwards.
        /// </summary>
        public static Configurazione Conf(string codice = "", string licenza = "")
        {
            Configurazione c = new Configurazione
            {
                CodiceFarmacia = codice, licenza = licenza, gestionale = 1, porta = "1", path = "",
                indirizzo_server_ttf_locale = "127.0.0.1", porta_server_ttf_locale = 8878,
                error_sleep = 200, normal_sleep = 200, numero_record_trasmissione = 2, suono = 0
            };
            Program.Conf = c;
            return c;
        }

        public static object Chiama(object o, string nome, params object[] arg)
        {
            try
            {
                // GetMethod and GetField return null for an unknown name, which shows up as a
                // NullReferenceException here.
                return o.GetType().GetMethod(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, arg);
            }
            catch (TargetInvocationException e)
            {
                // The invoked method's own exception is rethrown unwrapped, so tests see its real
                // type.
                throw e.InnerException;
            }
        }

        public static object Campo(object o, string nome)
        {
            return o.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        // UFImag.dat di farma3: record di 16 byte (minsan 9, quantita' 5, CR LF), chiuso da '#'
        public static void ScriviFarma3(params string[] record)
        {
            string s = "";
            foreach (string r in record)
                s += r + "\r\n";
            // The end marker is '#' padded to 14 characters plus CR LF: 16 bytes, the same width
            // as a record such as "10000001100003".
            s += "#".PadRight(14) + "\r\n";
            string p = Path.Combine(Dati, "UFImag.dat");
            // On IOException the write is retried every 20 ms after a GC.Collect. The loop makes
            // 102 attempts (i from 0 to 101) before the exception is let through.
            for (int i = 0; ; i++)
            {
                try { File.WriteAllText(p, s); return; }
                catch (IOException) { if (i > 100) throw; GC.Collect(); System.Threading.Thread.Sleep(20); }
            }
        }
    }
}
