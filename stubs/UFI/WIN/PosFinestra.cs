// Sostituto della libreria client UFI (non disponibile): posizione e dimensione delle finestre,
// salvate in un piccolo file sotto LocalApplicationData, una riga per finestra.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace UFI.WIN
{
    public class LocFinestra
    {
        public Point point;
        public Size size;
        public string nome;

        public LocFinestra(Point point, Size size, string nome)
        {
            this.point = point;
            this.size = size;
            this.nome = nome;
        }
    }

    public static class PosFinestra
    {
        static string path_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PosFinestre.dat");

        public static void SavePos(LocFinestra lf)
        {
            List<string> righe = new List<string>();
            if (File.Exists(path_file))
                righe.AddRange(File.ReadAllLines(path_file));
            righe.RemoveAll(r => r.StartsWith(lf.nome + "|"));
            righe.Add(lf.nome + "|" + lf.point.X + "|" + lf.point.Y + "|" + lf.size.Width + "|" + lf.size.Height);
            File.WriteAllLines(path_file, righe);
        }

        // null se la finestra non e' mai stata salvata
        public static LocFinestra LoadPos(string nome)
        {
            if (!File.Exists(path_file))
                return null;
            foreach (string r in File.ReadAllLines(path_file))
            {
                string[] c = r.Split('|');
                if (c[0] == nome)
                    return new LocFinestra(new Point(int.Parse(c[1]), int.Parse(c[2])), new Size(int.Parse(c[3]), int.Parse(c[4])), nome);
            }
            return null;
        }
    }

    public static class WaitCursor
    {
        // nessuna operazione lunga della libreria in corso nel sostituto: torna subito al cursore normale
        public static void Wait()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
    }
}
