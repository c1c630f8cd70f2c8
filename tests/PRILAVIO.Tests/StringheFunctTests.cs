/*
 * Checks the language files against the code: each section and ID pair that src passes to
 * CercaStringa as literal numbers must have text in en.str and in it.str. It also checks how
 * CaricaStringhe parses lines and what CercaStringa returns for a pair that is missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PRILAVIO;
using Xunit;

namespace PRILAVIO.Tests
{
    public class StringheFunctTests
    {
        internal static string Radice()
        {
            DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output folder to the one that holds src/PRILAVIO.csproj, so
            // the tests must run from inside that tree.
            while (!File.Exists(Path.Combine(d.FullName, "src", "PRILAVIO.csproj")))
                d = d.Parent;
            return d.FullName;
        }

        [Theory]
        [InlineData("en.str")]
        [InlineData("it.str")]
        public void FileLingua_ContieneOgniCoppiaUsataDalCodice(string file)
        {
            globaldatatype dg = new globaldatatype();
            StringheFunct.CaricaStringhe(Path.Combine(AppContext.BaseDirectory, "Language", file), dg.StringheGlobali);

            // Captures the first and third arguments of calls written with literal numbers; calls
            // that compute their ID aren't matched, hence the pairs added below.
            var coppie = Directory.GetFiles(Path.Combine(Radice(), "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"CercaStringa\(\s*(\d+)\s*,[^,]+,\s*(\d+)").Cast<Match>())
                .Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)))
                // FormImg computes 300/(100 + n) for n = 24..28.
                .Concat(Enumerable.Range(124, 5).Select(id => (300, id)))
                .Distinct().ToList();
            // More than 200 pairs shows that the pattern still matches how the code calls
            // CercaStringa.
            Assert.True(coppie.Count > 200);
            foreach (var (sezione, id) in coppie)
                Assert.False(StringheFunct.CercaStringa(sezione, dg.StringheGlobali, id, false) == "", file + " " + sezione + "." + id);
            Assert.DoesNotContain("COM", StringheFunct.CercaStringa(200, dg.StringheGlobali, 151));
        }

        [Fact]
        public void CercaStringa_CoppiaMancante()
        {
            string file = Path.GetTempFileName();
            // Text after the first two fields keeps its own semicolons, and a line without fields
            // is skipped without an error.
            File.WriteAllText(file, "100;107;Porta; seriale\nriga senza campi\n");
            globaldatatype dg = new globaldatatype();
            StringheFunct.CaricaStringhe(file, dg.StringheGlobali);
            Assert.Equal("Porta; seriale", StringheFunct.CercaStringa(100, dg.StringheGlobali, 107));
            // With true, a missing pair returns "#" followed by the section and the ID.
            Assert.Equal("#100.108", StringheFunct.CercaStringa(100, dg.StringheGlobali, 108, true));
            Assert.Equal("", StringheFunct.CercaStringa(107, dg.StringheGlobali, 100, false));
        }
    }
}
