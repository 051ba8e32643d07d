// Stand-in for SimpleFileBrowser's dialog: it prints its title and quick links and reads one typed path from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode { Files, Folders, FilesAndFolders }

        private static readonly List<string> quickLinks = new List<string>();

        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        public static bool AddQuickLink(string name, string path, object icon)
        {
            string link = name + ": " + path;
            if (quickLinks.Contains(link))
            {
                return false;
            }
            quickLinks.Add(link);
            return true;
        }

        /// <summary>
        /// Unlike the real dialog, this ignores pick mode and multi-selection and takes one
        /// existing path typed on standard input.
        /// </summary>
        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            Console.WriteLine(title + " (" + loadButtonText + "), quick links: " + string.Join(", ", quickLinks));
            string typed = Console.ReadLine()?.Trim();
            Success = !string.IsNullOrEmpty(typed) && (File.Exists(typed) || Directory.Exists(typed));
            Result = Success ? new[] { Path.TrimEndingDirectorySeparator(Path.GetFullPath(typed)) } : null;
            yield break;
        }
    }
}
