using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

class Program
{
    static void Main(string[] args)
    {
        string csvFilePath = "sostituzioni.csv";
        string inputFolderPath = "InputCVE"; // Percorso della cartella di input contenente i file .cve
        string processedFolderPath = "processed";

        if (!Directory.Exists(processedFolderPath))
        {
            Directory.CreateDirectory(processedFolderPath);
        }

        // Runs before the CSV is read, so non-.cve files are copied even if the CSV is missing.
        SpostaFileNonCVE(inputFolderPath, processedFolderPath);
        
        // Ottenere le sostituzioni dal file CSV
        Dictionary<string, string> sostituzioni = LeggiCsv(csvFilePath);

        // Iterare su tutti i file .cve nella cartella di input
        string[] filesCve = Directory.GetFiles(inputFolderPath, "*.cve", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive, AttributesToSkip = 0 });
        
        foreach (string file in filesCve)
        {
            string fileName = Path.GetFileName(file);
            string outputFilePath = Path.Combine(processedFolderPath, Path.ChangeExtension(fileName, ".c"));

            string contenuto = File.ReadAllText(file);

            // Non-greedy match without Singleline: each quoted span ends at the next unescaped quote
            // on the same line; a backslash escape (\" or \\) does not end it. A character literal
            // such as '"' is matched first, so its quote does not open a string.
            MatchCollection matches = Regex.Matches(contenuto, "'(?:\\\\.|[^\\\\\n])'|\"((?:\\\\.|[^\\\\\n])*?)\"");
            Dictionary<string, string> placeholders = new Dictionary<string, string>();

            foreach (Match match in matches)
            {
                string originalString = match.Value;
                string uniquePlaceholder = $"__PLACEHOLDER_{placeholders.Count}__";
                placeholders[uniquePlaceholder] = originalString;
                // Replace swaps every occurrence of the literal, so a repeated literal maps to the
                // first placeholder and later matches find nothing left to replace.
                contenuto = contenuto.Replace(originalString, uniquePlaceholder);
            }

            // Eseguire le sostituzioni sulla parte di contenuto non racchiusa tra doppie virgolette
            foreach (var sostituzione in sostituzioni)
            {
                // Key is inserted unescaped, so regex metacharacters in a CSV word act as pattern
                // syntax; a key starting or ending with a non-word character weakens the \b
                // boundary.
                string pattern = @"\b" + sostituzione.Key + @"\b"; // Aggiungere \b per impostare il limite della parola
                // Each word becomes a placeholder, restored below with the literals, so a replacement
                // value that matches a later key is not replaced again.
                string uniquePlaceholder = $"__PLACEHOLDER_{placeholders.Count}__";
                placeholders[uniquePlaceholder] = sostituzione.Value;
                contenuto = Regex.Replace(contenuto, pattern, uniquePlaceholder);
            }

            // Ripristinare le parti di contenuto racchiuse tra virgolette e inserire le sostituzioni
            foreach (var placeholder in placeholders)
            {
                // Placeholder names are word characters, so a CSV key such as PLACEHOLDER would
                // not match inside them, but a key equal to a whole placeholder would.
                contenuto = contenuto.Replace(placeholder.Key, placeholder.Value);
            }

            File.WriteAllText(outputFilePath, contenuto);
            Console.WriteLine("File salvato con estensione .c: " + outputFilePath);
        }
    }

    static void SpostaFileNonCVE(string inputFolderPath, string processedFolderPath)
    {
        string[] files = Directory.GetFiles(inputFolderPath);

        foreach (string file in files)
        {
            if (Path.GetExtension(file).ToLower() != ".cve")
            {
                string fileName = Path.GetFileName(file);
                string destinationFilePath = Path.Combine(processedFolderPath, fileName);

                File.Copy(file, destinationFilePath, true);
                Console.WriteLine("File spostato: " + destinationFilePath);
            }
        }
    }

    static Dictionary<string, string> LeggiCsv(string csvFilePath)
    {
        Dictionary<string, string> sostituzioni = new Dictionary<string, string>();

        string[] lines = File.ReadAllLines(csvFilePath);
        
        foreach (string line in lines)
        {
            // Only lines with exactly one comma count; headers or values containing commas are
            // skipped silently.
            string[] values = line.Split(',');
            if (values.Length == 2)
            {
                string parolaDaCercareInglese = values[0].Replace(';', ' ').Trim();
                string parolaInItaliano = values[1].Replace(';', ' ').Trim();

                // A duplicated key keeps the last line's value.
                sostituzioni[parolaDaCercareInglese] = parolaInItaliano;
            }
        }

        return sostituzioni;
    }
}
