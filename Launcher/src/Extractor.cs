/*
 * Unpacks a downloaded archive into the game folder, overwriting existing files, and then deletes
 * the archive. Progress and failure are reported as status text through a static event.
 */
using System;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace Launcher
{
    public class Extractor
    {
        /// <summary>
        /// Initialised with an empty delegate so that raising it works even with no subscriber.
        /// </summary>
        public static event Action<string> OnExtract = delegate { };

        public static void ExtractZipFile(string zipPath, string destinationPath, int currentFileIndex, int totalFiles)
        {
            try
            {
                if (!Directory.Exists(destinationPath))
                {
                    Directory.CreateDirectory(destinationPath);
                }

                OnExtract?.Invoke($"Extracting ({currentFileIndex}/{totalFiles})");
                using (var archive = ArchiveFactory.Open(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Directory entries are skipped because ExtractFullPath recreates each
                        // file's folders when it writes the file.
                        if (!entry.IsDirectory)
                        {
                            entry.WriteToDirectory(destinationPath, new ExtractionOptions
                            {
                                ExtractFullPath = true,
                                Overwrite = true
                            });
                        }
                    }
                }

                // The archive is deleted only after every entry has been written, so a failed
                // extraction leaves it on disk.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
            }
            catch (Exception)
            {
                OnExtract?.Invoke("Extraction Error");
                throw;
            }
        }
    }
}
