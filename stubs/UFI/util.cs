// Sostituto della libreria client UFI (non disponibile): conversioni byte/stringa in Latin-1,
// un byte per carattere, come le usa il programma.
using System;
using System.Text;

namespace UFI
{
    public static class util
    {
        internal static readonly Encoding latin1 = Encoding.GetEncoding(28591);

        public static string bytearray_to_string(byte[] buf)
        {
            return latin1.GetString(buf);
        }

        // riempie il buffer dato con i caratteri della stringa, al massimo fino alla sua lunghezza
        public static void string_to_bytearray(string s, ref byte[] buf)
        {
            byte[] b = latin1.GetBytes(s);
            Array.Copy(b, buf, Math.Min(b.Length, buf.Length));
        }

        public static string byte_to_string(byte b)
        {
            return ((char)b).ToString();
        }
    }
}
