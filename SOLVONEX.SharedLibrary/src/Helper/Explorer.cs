/*
 * Hands a folder or a file to the operating system shell and reports whether a process was
 * started. Both methods check that the path is non-blank and exists, and return false otherwise.
 * They catch any exception from the checks or from Process.Start, log it through the service
 * locator's ILogger and return false.
 */
using System.Diagnostics;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Microsoft.Extensions.Logging;

namespace SOLVONEX.SharedLibrary.Helper;

/// <summary>
///     Opens folders and files with the system shell.
/// </summary>
public static class Explorer
{
    /// <summary>
    /// Opens a given folder using the system explorer.
    /// </summary>
    /// <param name="folderPath">Path to the folder to be opened</param>
    public static bool ShowFolder(string folderPath)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath))
            {
                // The path is wrapped in quotes, so a folder name with spaces reaches explorer.exe
                // as one argument.
                var folder = new ProcessStartInfo
                {
                    FileName = @"explorer.exe",
                    Arguments = "\"" + folderPath + "\"",
                    UseShellExecute = true
                };

                Process.Start(folder);
                return true;
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Current.GetInstance<ILogger>().LogError(ex, "could not open folder: " + folderPath);
        }

        return false;
    }

    public static bool OpenFile(string filename)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(filename) && File.Exists(filename))
            {
                var folder = new FileInfo(filename);
                // With UseShellExecute the shell starts the file with the program associated with
                // its type. The working directory is the file's own folder.
                var fileStartInfo = new ProcessStartInfo
                {
                    FileName = filename,
                    WorkingDirectory = folder.DirectoryName,
                    UseShellExecute = true
                };

                Process.Start(fileStartInfo);
                return true;
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Current.GetInstance<ILogger>().LogError(ex, "could not open file: " + filename);
        }

        return false;
    }
}
