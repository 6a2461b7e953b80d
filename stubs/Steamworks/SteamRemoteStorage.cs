// Stand-in for Steamworks.NET (Steamworks.SteamRemoteStorage): the cloud files are the files of the folder "remote" in the stand-in's folder.
using System;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        static string Dir() { string d = SteamStandIn.PathOf("remote"); Directory.CreateDirectory(d); return d; }
        static string FilePath(string name) { return Path.Combine(Dir(), name); }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            if (string.IsNullOrEmpty(pchFile) || pvData == null || cubData < 0 || cubData > pvData.Length) return false;
            string path = FilePath(pchFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file is written to disk before the call returns, with no size or quota check,
            // and true comes back. Steam Cloud's FileWrite returns false when the file is too
            // large or the user's cloud quota is full.
            using (FileStream f = File.Create(path)) f.Write(pvData, 0, cubData);
            return true;
        }

        /// <summary>Reads up to cubDataToRead bytes; returns the number read (0 if the file is missing).</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile)) return 0;
            byte[] all = File.ReadAllBytes(FilePath(pchFile));
            int n = Math.Min(all.Length, Math.Min(cubDataToRead, pvData.Length));
            Array.Copy(all, pvData, n);
            return n;
        }

        public static bool FileExists(string pchFile) { return !string.IsNullOrEmpty(pchFile) && File.Exists(FilePath(pchFile)); }

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile)) return false;
            File.Delete(FilePath(pchFile));
            return true;
        }

        public static int GetFileSize(string pchFile) { return FileExists(pchFile) ? (int)new FileInfo(FilePath(pchFile)).Length : 0; }

        public static int GetFileCount() { return Names().Length; }

        /// <summary>The iFile-th cloud file (in name order) and its size; "" past the end.</summary>
        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            string[] names = Names();
            pnFileSizeInBytes = 0;
            if (iFile < 0 || iFile >= names.Length) return "";
            pnFileSizeInBytes = GetFileSize(names[iFile]);
            return names[iFile];
        }

        static string[] Names()
        {
            string dir = Dir();
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/'))
                .OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
