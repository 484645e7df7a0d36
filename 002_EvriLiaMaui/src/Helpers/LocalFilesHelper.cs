/*
 * File helpers for the app's private storage. They copy directory trees, list and delete the media
 * folder under the app data directory, save bytes or base64 text as files, and read streams or
 * embedded resources into memory. The media folder path is built separately in several methods, so
 * renaming it means changing each of them.
 */
using System.Reflection;

namespace EvriLia.Maui.Helpers;

public class LocalFilesHelper
{
    public void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
    {
        var dir = new DirectoryInfo(sourceDir);

        if (!dir.Exists)
            throw new DirectoryNotFoundException("Source directory not found: " + dir.FullName);

        // Subdirectories are listed before the destination is created, so a destination inside the
        // source is not copied into itself at this level.
        DirectoryInfo[] dirs = dir.GetDirectories();
        Directory.CreateDirectory(destinationDir);

        foreach (FileInfo file in dir.GetFiles())
        {
            string targetFilePath = Path.Combine(destinationDir, file.Name);
            // CopyTo without an overwrite flag throws IOException if a file of the same name
            // already exists in the destination.
            file.CopyTo(targetFilePath);
        }

        if (recursive)
        {
            foreach (DirectoryInfo subDir in dirs)
            {
                string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                CopyDirectory(subDir.FullName, newDestinationDir, true);
            }
        }
    }

    public string GetFileNameFromPath(string path)
    {
        // With no '/' the index is -1 and the whole string comes back. For "a/b/c.jpg" the index
        // is 3 and the result is "c.jpg". Backslashes are not treated as separators.
        int index = path.LastIndexOf('/');
        return path.Substring(index + 1, path.Length - (index + 1));
    }

    public string[] GetAllFiles()
    {
        string directory = FileSystem.AppDataDirectory + "/media";
        if (Directory.Exists(directory))
            return Directory.GetFiles(directory);
        else
            return [];
    }

    public bool DeleteAllFiles()
    {
        var directory = FileSystem.AppDataDirectory + "/media";
        if (Directory.Exists(directory))
            Directory.Delete(directory, true);
        return true;
    }

    public bool DeleteFile(string path)
    {
        File.Delete(path);
        return true;
    }

    /// <summary>
    /// Returns the string itself for http or https addresses, an ImageSource for a file in the
    /// media folder, or an empty string when filename is empty, which is why the return type is
    /// object.
    /// </summary>
    public object GetLocalFilePath(string filename)
    {
        if (filename.StartsWith("http"))
        {
            return filename;
        }
        else if (!string.IsNullOrEmpty(filename))
        {
            return ImageSource.FromFile(Path.Combine(FileSystem.AppDataDirectory, "media/" + filename));
        }

        return string.Empty;
    }

    public string SaveBase64StringAsLocalFile(string base64String, string mediaTyp, string privateMediaFolderPath, bool addDatetimeToFilename = true)
    {
        byte[] fileData = Convert.FromBase64String(base64String);

        // The UTC prefix gives names such as yyyy_MM_dd_HH_mm_ss_photo.jpg. Two saves in the same
        // second with the same mediaTyp get the same name, and WriteAllBytes overwrites the first
        // file.
        var filename = addDatetimeToFilename ? DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss") + "_" + mediaTyp : mediaTyp;

        File.WriteAllBytes(Path.Combine(privateMediaFolderPath, filename), fileData);

        return filename;
    }

    public string SaveByteArrayAsLocalFile(byte[] data, string mediaTyp, string privateMediaFolderPath, bool addDatetimeToFilename = true)
    {
        var filename = addDatetimeToFilename ? DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss") + "_" + mediaTyp : mediaTyp;

        File.WriteAllBytes(Path.Combine(privateMediaFolderPath, filename), data);
        return filename;
    }

    public bool FileExist(string filePath)
    {
        return File.Exists(filePath);
    }

    public byte[] ReadFully(Stream input)
    {
        // Copies in 16 KB chunks until Read returns 0, so the rest of the stream is read whatever
        // its length and whether or not it can seek.
        byte[] buffer = new byte[16 * 1024];
        using MemoryStream ms = new();
        int read;
        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            ms.Write(buffer, 0, read);
        }
        return ms.ToArray();
    }

    public Stream GetStreamFromResourceFile(string resourceName, Assembly assembly)
    {
        // Returns null when the assembly has no resource with exactly this name.
        return assembly.GetManifestResourceStream(resourceName);
    }
}
