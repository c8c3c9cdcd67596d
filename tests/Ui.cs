using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace WinCalverex.Tests
{
    // esegue un lavoro su un thread STA; ogni 100 ms 'passo' vede le finestre aperte (anche quelle
    // di altri thread) e risponde a quelle modali che il codice apre
    static class Ui
    {
        public static void Esegui(Action azione, Action<Form> passo, int secondi = 90)
        {
            Exception errore = null;
            bool finito = false;
            Thread t = new Thread(() =>
            {
                try { azione(); }
                catch (Exception e) { errore = errore ?? e; }
                finito = true;
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // il robot gira su un suo thread e agisce sulle finestre solo con BeginInvoke;
            // guarda solo finestre gia' mostrate: BeginInvoke su una finestra senza handle lo
            // creerebbe sul thread del robot
            DateTime fine = DateTime.Now.AddSeconds(secondi);
            while (!finito && DateTime.Now < fine)
            {
                try
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.IsHandleCreated && f.Visible).ToArray())
                        passo(f);
                }
                catch (Exception) { }   // finestra chiusa o griglia cambiata nel frattempo: si riprova
                Thread.Sleep(100);
            }
            Assert.True(finito, "la prova non e' finita in tempo");
            if (errore != null)
                throw new Exception("errore nella prova", errore);
        }

        // attende pompando i messaggi del thread che attende
        public static void Attendi(Func<bool> condizione, int secondi = 30)
        {
            DateTime fine = DateTime.Now.AddSeconds(secondi);
            while (!condizione())
            {
                Assert.True(DateTime.Now < fine, "condizione non raggiunta in tempo");
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        // chiude un MessageBox di Mono (anche di un altro thread) con la risposta r e ne annota il testo
        public static void ChiudiMessaggio(Form f, List<string> messaggi, DialogResult r = DialogResult.OK)
        {
            if (f.GetType().Name != "MessageBoxForm" || f.Tag != null)
                return;
            f.Tag = "";
            messaggi.Add((string)Ambiente.Campo(f, "msgbox_text"));
            f.BeginInvoke(new Action(() => f.DialogResult = r));
        }

        public static void Clicca(Form f, string pulsante)
        {
            Button b = (Button)Ambiente.Campo(f, pulsante);
            f.BeginInvoke(new Action(() => Ambiente.Chiama(b, "OnClick", EventArgs.Empty)));
        }
    }
}
