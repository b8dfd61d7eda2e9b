using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public static class AssetBundlesRemover
{
    /// <summary>
    /// Removes the asset bundle from cache.
    /// </summary>
    /// <param name="bundleName">Name of the bundle.</param>
    /// <param name="hash">Hash.</param>
    public static bool RemoveAssetBundleFromCache(string bundleName, Hash128 hash)
    {
        // The cache folder name is the SHA-1 hex of bundleName joined directly to the hash text.
        // Both parts must match exactly how the cache named the folder.
        string p = Application.persistentDataPath + "//UnityCache//Shared//" + GetHashString(bundleName + hash.ToString());

        if (Directory.Exists(p))
        {
            // Recursive delete removes the folder and every file inside it.
            Directory.Delete(p, true);
            DDebug.Log("Deleting path " + p, LogTags.Exceptions);
            return true;
        }
        else
        {
            DDebug.Log("Path does not exist " + p, LogTags.Exceptions);
            return false;
        }
    }

    /// <summary>
    /// Gets the hash.
    /// </summary>
    /// <returns>The hash.</returns>
    /// <param name="inputString">Input string.</param>
    public static byte[] GetHash(string inputString)
    {
        // The result is 20 bytes, which become 40 lowercase hex characters in GetHashString.
        HashAlgorithm algorithm = SHA1.Create();
        return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
    }
    /// <summary>
    /// Gets the hash string.
    /// </summary>
    /// <returns>The hash string.</returns>
    /// <param name="inputString">Input string.</param>
    public static string GetHashString(string inputString)
    {
        StringBuilder sb = new StringBuilder();
        foreach (byte b in GetHash(inputString))
            sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    /// <summary>
    /// Removes the asset bundle from cache, slower version.
    /// </summary>
    /// <returns><c>true</c>, if bundle was removed, <c>false</c> otherwise.</returns>
    /// <param name="uniqueSceneNameFromBundle">Bundle name.</param>
    public static bool RemoveAssetBundleFromCache(string uniqueSceneNameFromBundle)
    {
        // Walks the whole persistent data tree, depth first, so the cost grows with the number of
        // files.
        string bundlePath = FindDirectory(Application.persistentDataPath, uniqueSceneNameFromBundle);
        if (bundlePath != null && bundlePath != Application.persistentDataPath)
        {
            // Deletes the whole folder holding the first matching file, including any other
            // bundles stored there.
            Directory.Delete(bundlePath, true);
            DDebug.Log("Deleting path " + bundlePath, LogTags.Exceptions);
            return true;
        }
        else
        {
            DDebug.Log("Unable to find bundle with '" + uniqueSceneNameFromBundle + "' name", LogTags.Exceptions);
            return false;
        }
    }

    /// <summary>
    /// Prints the complete directory.
    /// </summary>
    /// <param name="path">Path.</param>
    public static void PrintDirectory(string path)
    {
        DirectoryInfo dir = new DirectoryInfo(path);

        DirectoryInfo[] subdirs = dir.GetDirectories();
        FileInfo[] files = dir.GetFiles();

        foreach (FileInfo file in files)
        {
            DDebug.Log("FILE: " + file.Name, LogTags.AssetBundles);
        }

        foreach (DirectoryInfo subdir in subdirs)
        {
            string subdirPath = path + "/" + subdir.Name;
            DDebug.Log("DIRECTORY: " + subdirPath, LogTags.AssetBundles);
            PrintDirectory(subdirPath);
        }
    }

    /// <summary>
    /// Finds the directory which contains a file that contains the filename.
    /// </summary>
    /// <returns>The directory.</returns>
    /// <param name="path">Path.</param>
    /// <param name="fileName">File name.</param>
    private static string FindDirectory(string path, string fileName)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        DirectoryInfo[] subdirs = dir.GetDirectories();
        FileInfo[] files = dir.GetFiles();

        foreach (FileInfo file in files)
        {
            // This is a substring match, not an exact one. A short name can hit an unrelated file,
            // and an empty name matches the first file found.
            if (file.Name.Contains(fileName))
            {
                // Files in a directory are checked before its subdirectories, so the shallowest
                // match in each branch wins.
                return path;
            }
        }
        foreach (DirectoryInfo subdir in subdirs)
        {
            string subdirPath = path + "/" + subdir.Name;
            string result = FindDirectory(subdirPath, fileName);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
