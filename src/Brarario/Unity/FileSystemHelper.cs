/*
 * Builds paths for the game's files: each FileType gets a folder named after its enum value under
 * Application.persistentDataPath, created when asked for, and a timestamped path joins that
 * folder, the caller's prefix, the local time down to milliseconds and the type's extension.
 */
using System;
using System.IO;
using UnityEngine;

namespace Brarario.Unity
{
    public enum FileType
    {
        Logs,
    }

    /// <summary>
    /// Where the game's files go: a folder for each type under the persistent data path.
    /// </summary>
    public class FileSystemHelper
    {
        public string GetDirPath(FileType type)
        {
            return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, type.ToString())).FullName;
        }

        public string GetTimestampedFilePath(string prefix, FileType type)
        {
            return Path.Combine(GetDirPath(type), prefix + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + GetExtension(type));
        }

        public string GetExtension(FileType type)
        {
            switch (type)
            {
                case FileType.Logs:
                    return ".log";
                default:
                    // Any FileType without a case lands here, so GetTimestampedFilePath throws for
                    // it too.
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }
}
