namespace WinCalverex
{
    /// <summary>
    /// Settings read from WinCalverex.xml in LocalApplicationData.
    /// </summary>
    public class Configurazione
    {
        public string CodiceFarmacia;
        public string licenza;
        public int modalita;                    // 0 diretto alla banca dati, 1 tramite server TTF locale
        public string indirizzo_server_ttf_locale;
        public int porta_server_ttf_locale;
        public int gestionale;                  // 0 wingesfar, 1 farma3, 2 farmaconsult
        public string path;                     // cartella del gestionale (wingesfar, farmaconsult)
        public string porta;                    // farma3
        public int CodMag;                      // codice magazzino di wingesfar
        public int error_sleep;                 // ms
        public int normal_sleep;                // ms
        public int numero_record_trasmissione;
        public int partecipa_1000farmacie;
        public int controlla_clipboard;
        public int suono;                       // 0 novoce.wav, 1 voce.wav, 3 nessuna finestra, altro silenzio
        public bool debug_log;
    }
}
