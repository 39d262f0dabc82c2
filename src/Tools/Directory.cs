using System.IO;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides support for working with files and directories
    /// </summary>
    public static class Directory
    {
        /// <summary>
        /// Create the directory for the specified file path if it doesn't already exist
        /// </summary>
        /// <param name="filePath"></param>
        public static void CreateIfMissing(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
                System.IO.Directory.CreateDirectory(directory);
        }
    }
}
