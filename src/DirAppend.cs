/*
 * Appends a timestamped line to ufittf.log in the local application data folder, only when
 * Program.Conf.debug_log is set. The file is emptied once it grows past 60,000,000 bytes. Every
 * error is swallowed, so calling Log never throws.
 */
using System;
using UFI;
using UFI.WIN;
using System.IO;

namespace WinCalverex
{
    class DirAppend
    {
        public static void Log(string logMessage)
        {
            try
            {
                if (Program.Conf.debug_log)
                {
                    string s;
                    s = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/ufittf.log";

                    using (StreamWriter w = File.AppendText(s))
                    {
                        w.WriteLine("{0} {1}: {2}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString(), logMessage);
                        w.Flush();
                    }

                    FileInfo f = new FileInfo(s);

                    // Size is checked after writing, so truncation also erases the line just
                    // appended.
                    if (f.Length > 60000000)
                    {
                        File.WriteAllText(s, string.Empty);
                    }
                }
            }
            catch { }
        }
    }
}
