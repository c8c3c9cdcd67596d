using System;
using System.Collections.Generic;
using System.Linq;
using UFI;

namespace WinCalverex
{
    public enum TipoMessaggio
    {
        richiesta,          // BDCP: richiesta di disponibilita' da un'altra farmacia
        comunicazione,      // BDMS
        prenotazione,       // BDPR
        non_codificato      // i campi non corrispondono al tracciato
    }

    // i valori 0, 1 e 2 sono i Tag dei pulsanti di FormComunicazione
    public enum RispostaMessaggio
    {
        non_inviata = -1,
        letto = 0,          // Chiudi oppure "Non rispondo"
        si_disp = 1,
        no_disp = 2
    }

    public class Messaggio
    {
        public TipoMessaggio tipo;
        public string from;
        public string subj;
        public string txt;
        public string id_msg_locale;    // numero del messaggio dato dalla banca dati
        public RispostaMessaggio risposta = RispostaMessaggio.non_inviata;
        public bool risposta_da_inviare_al_server;

        // richiesta BDCP
        public Messaggio(string desiderio, string idmsg, string dommini, string data, string nmsg, string desc)
        {
            tipo = TipoMessaggio.richiesta;
            subj = desiderio;
            id_msg_locale = idmsg;
            from = dommini;
            txt = desc;
        }

        // comunicazione BDMS o prenotazione BDPR: tipo|idmsg|mittente|oggetto|testo...
        public Messaggio(byte[][] Par)
        {
            string[] campi = Par.Select(p => util.bytearray_to_string(p)).ToArray();
            id_msg_locale = campi.Length > 1 ? campi[1] : "";
            if (campi.Length < 5)
            {
                tipo = TipoMessaggio.non_codificato;
                txt = string.Join("|", campi.Skip(1));
                return;
            }
            tipo = campi[0] == "BDPR" ? TipoMessaggio.prenotazione : TipoMessaggio.comunicazione;
            from = campi[2];
            subj = campi[3];
            txt = string.Join("|", campi.Skip(4));
        }

        public string risposta_to_str(bool a_capo)
        {
            return "BDRM|" + id_msg_locale + "|" + ((int)risposta).ToString() + (a_capo ? "\n" : "");
        }
    }

    public class Messaggi
    {
        List<Messaggio> lista = new List<Messaggio>();

        // chiamato dal thread di LeggiWfar e da quelli delle comunicazioni
        public void aggiungi_messaggio(Messaggio m)
        {
            lock (this)
                lista.Add(m);
        }

        public Messaggio by_id_local(string id)
        {
            return lista.FirstOrDefault(m => m.id_msg_locale == id);
        }

        // InvalidOperationException se non c'e' nessuna risposta da inviare
        public Messaggio risposte_da_inviare()
        {
            return lista.First(m => m.risposta_da_inviare_al_server);
        }
    }
}
