using System.IO;
using UnityEngine;

namespace QuameVio.ServerService
{
    /// <summary>
    /// Knows the files downloaded to the "downloads" folder under persistentDataPath.
    /// </summary>
    public class DownloadManager
    {
        private const string DownloadsFolder = "downloads";

        private static DownloadManager instance;

        public static DownloadManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DownloadManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The full path of the downloaded file, or null when it was not downloaded.
        /// </summary>
        public string GetLocalPath(string filename)
        {
            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(Application.persistentDataPath))
            {
                return null;
            }
            string path = Path.Combine(Application.persistentDataPath, DownloadsFolder, filename);
            return File.Exists(path) ? path : null;
        }
    }
}
