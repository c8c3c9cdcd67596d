/*
 * Holds location entries found by a stock search and sorts them by priority. The dati_cerca
 * constructor turns the caller's own warehouse code and province into "1"/"0" flags.
 * DatiCercaComparer builds a text key from those flags, the distance and the stock, then compares
 * the keys in descending order. The result puts same-warehouse entries first, then nearer
 * locations, then same-province entries, then the province text, then the stock.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Imaging;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using Microsoft.Win32;

namespace WinCalverex
{
    public class DatiCercaComparer : IComparer<dati_cerca>
    {
        public Int32 Compare(dati_cerca aa, dati_cerca bb)
        {

            Double distanza_aa;
            // A distance of 0 is ranked as 10000, so its key part becomes 00000000.0. It then
            // sorts after every real distance below 10000.
            if (aa.distanza == 0)
            {
                distanza_aa = 10000;
            }
            else
            {
                distanza_aa = aa.distanza;
            }

            Double distanza_bb;
            if (bb.distanza == 0)
            {
                distanza_bb = 10000;
            }
            else
            {
                distanza_bb = bb.distanza;
            }

            // Flags and the zero-padded numbers line up as text, so string order follows number
            // order. For example, a same-warehouse entry 25 away gives "1*00009975.0*", which
            // beats "1*00009900.0*" for an entry 100 away.
            String stringa1 = aa.stesso_codmag + "*" + (10000 - distanza_aa).ToString("00000000.0") + "*" + aa.stessa_prov + aa.prov + aa.giac.ToString("00000");
            String stringa2 = bb.stesso_codmag + "*" + (10000 - distanza_bb).ToString("00000000.0") + "*" + bb.stessa_prov + bb.prov + bb.giac.ToString("00000");

            // The arguments are swapped to give a descending order, so larger keys come first.
            return String.Compare(stringa2, stringa1);
        }
    }


    public enum stato_richieste
    {
        richiesta_preparata,
        richiesta_inviata,
        richiesta_fallita,
        richiesta_scaduta,
        risposta_ok,
        risposta_nok
    }

    public class dati_cerca
    {
        public Int32 giac;
        public String uname;
        public String prov;
        public String nome;
        public String telefono;
        public String stesso_codmag;        // se ha lo stesso codice magazzino -> lo va a vedere prima di tutto
        public String stessa_prov;           // se appartiene allo stesso capoluogo ci va prima e poi gli altri capoluoghi vicini
        public Double distanza;
        public stato_richieste stato;

        public dati_cerca(String uname, String prov, Int32 giac, String codmag, String nome, String telefono, Double distanza, String mia_provincia, String mio_codmag)
        {
            this.uname = uname;
            this.prov = prov;
            this.giac = giac;
            // Since && binds tighter than ||, "**" matches any caller. A blank code "  " never
            // counts as a match, even when both codes are blank.
            if (codmag == "**" || mio_codmag == codmag && codmag != "  ")
            {
                this.stesso_codmag = "1";
            }
            else
            {
                this.stesso_codmag = "0";
            }
            if (mia_provincia == prov)
            {
                this.stessa_prov = "1";
            }
            else
            {
                this.stessa_prov = "0";
            }
            this.nome = nome;
            this.telefono = telefono;
            this.distanza = distanza;
        }
    }








}
