/*
 * Runs the built program as a separate process in a fresh temporary folder that holds a
 * substitutions CSV and input files under InputCVE, then checks what appears in the processed
 * folder. Each test builds its inputs, calls Esegui, and compares the output text or bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class ProgramTests
{
    // Avvia il programma compilato in una cartella di lavoro nuova, come fa un utente.
    static string Esegui(string csv, Dictionary<string, byte[]> fileInput)
    {
        // The GUID-based name gives each run its own folder, so tests never read each other's
        // outputs.
        string cartella = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(cartella, "InputCVE"));
        File.WriteAllText(Path.Combine(cartella, "sostituzioni.csv"), csv);
        foreach (var file in fileInput)
        {
            File.WriteAllBytes(Path.Combine(cartella, "InputCVE", file.Key), file.Value);
        }

        var avvio = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Program.dll") + "\"")
        {
            WorkingDirectory = cartella,
            RedirectStandardError = true
        };
        using (Process processo = Process.Start(avvio))
        {
            // Standard error is read to the end before WaitForExit, because waiting first could
            // stall if the child fills the pipe buffer.
            string errori = processo.StandardError.ReadToEnd();
            processo.WaitForExit();
            // A nonzero exit fails the test and uses the captured stderr as the message.
            Assert.True(processo.ExitCode == 0, errori);
        }
        return Path.Combine(cartella, "processed");
    }

    static byte[] Testo(string testo)
    {
        // Encoding.UTF8.GetBytes writes no byte-order mark, so the input holds exactly the test
        // text.
        return System.Text.Encoding.UTF8.GetBytes(testo);
    }

    [Fact]
    public void TraduceIFileCve()
    {
        string processed = Esegui("count,conteggio\ntotal,totale\n", new Dictionary<string, byte[]>
        {
            ["A.cve"] = Testo("int total = count + 1;\nint counter = 0;\nprintf(\"count %d\\n\", total);\n"
                + "printf(\"say \\\"the count\\\" now\\n\", count);\nchar *p = \"C:\\\\\"; int count;\n"
                + "if (c == '\"') printf(\"the count\");\n")
        });

        // The words count and total are replaced, but counter is not, since it only contains
        // count. Text inside string literals with escaped quotes is kept, and so is the "C:\\"
        // literal. The '"' char literal does not open a string.
        Assert.Equal("int totale = conteggio + 1;\nint counter = 0;\nprintf(\"count %d\\n\", totale);\n"
            + "printf(\"say \\\"the count\\\" now\\n\", conteggio);\nchar *p = \"C:\\\\\"; int conteggio;\n"
            + "if (c == '\"') printf(\"the count\");\n",
            File.ReadAllText(Path.Combine(processed, "A.c")));
    }

    [Fact]
    public void CopiaGliAltriFile()
    {
        byte[] dati = { 0, 1, 2, 200, 255, 10, 13 };
        string processed = Esegui("count,conteggio\n", new Dictionary<string, byte[]>
        {
            ["A.cve"] = Testo("int count;\n"),
            ["B.CVE"] = Testo("int count;\n"),
            ["dati.bin"] = dati
        });

        // The ordinal sort fixes the order. The list also shows that B.CVE became B.c and that no
        // other file appeared.
        Assert.Equal(new[] { "A.c", "B.c", "dati.bin" },
            Directory.GetFiles(processed).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        Assert.Equal(dati, File.ReadAllBytes(Path.Combine(processed, "dati.bin")));
    }

    [Fact]
    public void RegoleDelCsv()
    {
        // Una riga senza virgola e una con due virgole sono saltate, ';' e spazi sono tolti,
        // una parola ripetuta tiene l'ultima riga.
        string csv = "count\ntotal,totale,x\n value; , ;valore \ncount,primo\ncount,conteggio\n";
        string processed = Esegui(csv, new Dictionary<string, byte[]>
        {
            ["A.cve"] = Testo("count total value")
        });

        // The lines count and total,totale,x are skipped, so total stays unchanged. The line "
        // value; , ;valore " maps value to valore. For count, the later line conteggio overrides
        // primo.
        Assert.Equal("conteggio total valore", File.ReadAllText(Path.Combine(processed, "A.c")));
    }
}
