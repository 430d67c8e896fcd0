/*
 * Reads and writes whole text files by name under the local application data folder, replacing the
 * content on each write. Reads return null both for a missing file and for the literal content
 * "null", which JsonConvert produces for a null object, so callers only test for null.
 */
using System;
using System.IO;

namespace ZendaRix
{
    /// <summary>
    /// Fichiers texte de l'application dans son dossier de données local. Écrire "null" vide un fichier.
    /// </summary>
    public class FileManager
    {
        private static string GetPath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
        }

        public static string ReadStringWithFileName(string fileName)
        {
            var path = GetPath(fileName);
            if (!File.Exists(path))
                return null;

            var content = File.ReadAllText(path);
            return content == "null" ? null : content;
        }

        public static void WriteStringWithFileName(string fileName, string content)
        {
            var path = GetPath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
