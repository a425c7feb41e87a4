// Stand-in for Shell32, Windows' shell automation COM library (shell32.dll through its interop
// assembly), which can't be had here. Only the members UpdateUI.UnzipPackage calls: NameSpace opens
// a directory or a .zip file as a Folder, Items lists its top-level entries, and CopyHere copies a
// file, a folder or a zip entry into the folder. System.IO.Compression does the zip work.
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
        /// A directory's files and subdirectories, or a .zip file's top-level entries.
        /// </summary>
        public IEnumerable<FolderItem> Items()
        {
            if (Directory.Exists(path))
            {
                return Directory.GetFileSystemEntries(path).Select(p => new FolderItem(null, p)).ToList();
            }
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                return zip.Entries.Select(e => e.FullName.Replace('\\', '/').Split('/')[0]).Distinct()
                    .Select(name => new FolderItem(path, name)).ToList();
            }
        }

        /// <summary>
        /// Copies a file, a folder or a zip entry (with all below it) into this folder, replacing what is there.
        /// </summary>
        public void CopyHere(object vItem, object vOptions)
        {
            FolderItem item = (FolderItem)vItem;
            if (item.Zip != null)
            {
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
            else if (Directory.Exists(item.Path))
            {
                CopyTree(item.Path, Path.Combine(path, Path.GetFileName(item.Path)));
            }
            else
            {
                File.Copy(item.Path, Path.Combine(path, Path.GetFileName(item.Path)), true);
            }
        }

        private static void CopyTree(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                CopyTree(dir, Path.Combine(target, Path.GetFileName(dir)));
            }
        }
    }

    /// <summary>
    /// One entry of a Folder: a file system path, or an entry name inside the .zip file Zip.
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
