using System;
using System.IO;
using System.Text;

namespace PRILAVIO
{
    /// <summary>
    /// The string table of the program's language. A language file (Language\*.str, UTF-8) holds
    /// one string a line as "sezione;id;testo".
    /// </summary>
    public static class StringheFunct
    {
        /// <summary>
        /// Returns the text of (sezione, id). A missing pair gives "#sezione.id" when flag is true,
        /// "" otherwise.
        /// </summary>
        public static string CercaStringa(int sezione, globaldatatype.StringheGlobaliType tab, int id, bool flag = true)
        {
            int pos = tab.stringhelinguaInd.IndexOf(sezione + ";" + id);
            if (pos >= 0)
                return (string)tab.stringhelingua[pos];
            return flag ? "#" + sezione + "." + id : "";
        }

        /// <summary>
        /// Replaces the table with the strings of file. Lines that do not hold three fields are
        /// skipped.
        /// </summary>
        public static void CaricaStringhe(string file, globaldatatype.StringheGlobaliType tab)
        {
            tab.stringhelingua.Clear();
            tab.stringhelinguaInd.Clear();
            foreach (string riga in File.ReadAllLines(file, Encoding.UTF8))
            {
                string[] campi = riga.Split(new char[] { ';' }, 3);
                if (campi.Length < 3)
                    continue;
                tab.stringhelinguaInd.Add(campi[0].Trim() + ";" + campi[1].Trim());
                tab.stringhelingua.Add(campi[2]);
            }
        }
    }
}
