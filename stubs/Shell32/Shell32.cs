// Stand-in for Shell32, Windows' shell automation COM library (shell32.dll through its interop
// assembly), which can't be had here. Only what UpdateUI.UnzipPackage does with it: NameSpace opens
// the .zip file and the target directory as Folders, Items lists the .zip file's top-level entries,
// and CopyHere copies such an entry into the directory. System.IO.Compression does the zip work.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object vDir);
    }

    public class ShellClass : Shell
    {
        public Folder NameSpace(object vDir)
        {
            return new Folder((string)vDir);
        }
    }

    public class Folder
    {
        private readonly string path;

        internal Folder(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// A .zip file's top-level entries.
        /// </summary>
        public IEnumerable<FolderItem> Items()
        {
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                return zip.Entries.Select(e => e.FullName.Replace('\\', '/').Split('/')[0]).Distinct()
                    .Select(name => new FolderItem(path, name)).ToList();
            }
        }

        /// <summary>
        /// Copies a zip entry (with all below it) into this folder, replacing what is there.
        /// </summary>
        public void CopyHere(object vItem, object vOptions)
        {
            FolderItem item = (FolderItem)vItem;
            using (ZipArchive zip = ZipFile.OpenRead(item.Zip))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string name = entry.FullName.Replace('\\', '/');
                    if (name != item.Path && !name.StartsWith(item.Path + "/", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string target = Path.Combine(path, name);
                    if (name.EndsWith("/", StringComparison.Ordinal))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }

    /// <summary>
    /// One top-level entry name, Path, inside the .zip file Zip.
    /// </summary>
    public class FolderItem
    {
        internal readonly string Zip;
        internal readonly string Path;

        internal FolderItem(string zip, string path)
        {
            Zip = zip;
            Path = path;
        }
    }
}
