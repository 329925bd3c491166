/*
 * Inlines Include elements of an XML configuration: each Include element written on one line,
 * matched ignoring case, is replaced by the text of the file it names, resolved against the source
 * file's folder. Only the source text is scanned, so Include elements inside included files stay
 * as written, and a missing file throws.
 */
namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;

    public class ConfigurationFileIncludeAggregator
    {
        public static string Aggregate(string sourceConfigPath)
        {
            string sourceConfigContent = File.ReadAllText(sourceConfigPath);
            string result = sourceConfigContent;

            var fileInfo = new FileInfo(sourceConfigPath);

            MatchCollection includeMatchCollection =
                Regex.Matches(sourceConfigContent, @"<\s*Include\s*>.*?</\s*Include\s*>", RegexOptions.IgnoreCase);

            foreach (Match match in includeMatchCollection)
            {
                // The path is the text between the first '>' and the next '<'. For example,
                // '<Include> common.xml </Include>' beside C:\cfg\main.xml gives 'common.xml' and
                // then C:\cfg\common.xml.
                int start = match.Value.IndexOf(">", StringComparison.Ordinal) + 1;
                int end = match.Value.IndexOf("<", start, StringComparison.Ordinal);
                int length = end - start;

                string includedFilePath = match.Value.Substring(start, length).Trim();
                var includedFileFullPath = Path.GetFullPath(
                    Path.Combine(
                        fileInfo.DirectoryName ?? throw new InvalidOperationException(), 
                        includedFilePath));
                
                if (!File.Exists(includedFileFullPath))
                {
                    throw new InvalidOperationException(
                        $"Ошибка в конструкции <Include>. Не найден файл '{includedFileFullPath}'");
                }

                string includedContent = File.ReadAllText(includedFileFullPath);

                result = result.Replace(match.Value, includedContent);
            }

            return result;
        }
    }
}
