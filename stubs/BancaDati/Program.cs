// Sostituto della banca dati delle farmacie e del server TTF locale (non disponibili).
// Uso: BancaDati.exe <cartella dati> [attesa scadenza in s] [porta relay] [codice farmacia del relay]
using System;
using System.Threading;

namespace BancaDati
{
    static class Program
    {
        static void Main(string[] args)
        {
            Server s = new Server(args[0], args.Length > 1 ? int.Parse(args[1]) : 240,
                args.Length > 3 ? int.Parse(args[2]) : 0, args.Length > 3 ? args[3] : null);
            s.Start();
            Console.WriteLine("Banca dati in ascolto su 127.0.0.1:" + Server.Porta + (args.Length > 3 ? ", relay su " + args[2] + " per " + args[3] : ""));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
