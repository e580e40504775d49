// Stands in for the phone's application-data folder: a folder on this machine, named by the
// GAME_FILES_PATH environment variable, else "GameFiles" under the system temp folder; created on demand.
using System;
using System.IO;

namespace Zenmetor.Plugins.ApplicationData
{
    internal static class FilesFolder
    {
        internal const string PathVariable = "GAME_FILES_PATH";

        internal static string Get()
        {
            string path = Environment.GetEnvironmentVariable(PathVariable);
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetTempPath(), "GameFiles");
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
