/*
 * Stores objects as XML files in a DiskStorage folder beside the running executable, and downloads
 * or moves files through that same folder. IsolatedStorageHelper only forwards to
 * DiskStorageHelper, and its read adds a fallback to a fresh instance when nothing is stored.
 * Every method rebuilds the folder path from Application.ExecutablePath on each call, so no state
 * is kept between calls.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace SELREFEN.Win7.Services
{
    public class IsolatedStorageHelper
    {
        internal static T GetFromStorage<T>(string fileName)
        {
            T value = DiskStorageHelper.GetFromStorage<T>(fileName);
            if(value != null)
            {
                return value;
            }
            // With no stored file, a reference-type T comes back as a new object from its
            // parameterless constructor rather than null, so callers need no null check.
            return Activator.CreateInstance<T>();
        }

        internal static void SaveToStorage<T>(string fileName, T obj)
        {
            DiskStorageHelper.SaveToDisk<T>(fileName, obj);
        }

        static public void DeleteStore()
        {
            DiskStorageHelper.DeleteStorage();
        }

    }

    public class DiskStorageHelper
    {
        public const string DiskStorageFolder = "DiskStorage";

        /// <summary>
        /// Every exception is caught and discarded, so the call returns normally whether or not the
        /// file was written.
        /// </summary>
        internal static void SaveToDisk<T>(string fileName, T obj)
        {
            try
            {
                string path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageFolder);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                path = Path.Combine(path, fileName);

                // Written beside the old file first, which is replaced only once the new one is
                // whole, so a failed save keeps what was saved before.
                var serializer = new XmlSerializer(obj.GetType());
                using (var stream = new StreamWriter(path + ".tmp"))
                {
                    // The serializer is built from the runtime type of obj, while GetFromStorage
                    // reads with typeof(T); the two agree when the saved object is exactly a T.
                    serializer.Serialize(stream, obj);
                }
                // File.Move refuses to overwrite an existing target, so the old file is deleted
                // first.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(path + ".tmp", path);
            }catch
            {

            }

        }

        /// <summary>
        /// Nothing is caught here: a missing file yields default(T), but unreadable or malformed
        /// XML throws from Deserialize to the caller.
        /// </summary>
        internal static T GetFromStorage<T>(string fileName)
        {
            string path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageFolder, fileName);
            if (File.Exists(path))
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var stream = new FileStream(path, FileMode.Open))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            else
            {
                return default(T);
            }

        }

        internal static async System.Threading.Tasks.Task<bool> DownloadFileToDisk(string url, string fileName)
        {
            string path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageFolder);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // basePath ends in exactly one separator, so the prefix test cannot match a sibling
            // folder such as DiskStorageX; a fileName like "..\a.ttf" resolves to the executable's
            // own folder, fails the test, and returns false without downloading.
            string basePath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            path = Path.GetFullPath(Path.Combine(path, fileName));
            if (!path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return await AbstractDataProvider.DownloadFile(new Uri(url), path);
        }

        internal static void MoveFileToDisk(string destinationPath, string filename)
        {
            try
            {
                // Copies name.ttf from the storage folder into destinationPath, overwriting any
                // existing copy, then deletes the source; nothing happens when the destination
                // folder is missing, and errors are swallowed.
                filename = filename + ".ttf";
                string path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageFolder);
                if (Directory.Exists(destinationPath))
                {
                    path = Path.Combine(path, filename);
                    File.Copy(path, Path.Combine(destinationPath, filename), true);
                    File.Delete(path);
                }
            }
            catch (Exception )
            {
            }

        }

        internal static void DeleteStorage()
        {
            string path = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), DiskStorageFolder);
            if (!Directory.Exists(path))
                return;

            // Only top-level files are deleted; subfolders and the storage folder itself remain.
            string[] files = Directory.GetFiles(path);
            foreach(var filename in files)
            {
                File.Delete(filename);
            }           
        }

    }
}
