using System.IO;
using System.IO.Compression;

namespace JP_LPR_Server.Helpers
{
    public static class ZipFileHelper
    {
        /// <summary>
        /// Writes a new zip, replacing an old one, holding each file under its own file name.
        /// </summary>
        public static void Zip(string[] files, string zipFileName)
        {
            if (File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }

            using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
        }
    }
}
