using System;
using System.IO;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides methods to check file availability and properties
    /// </summary>
    public static class File
    {
        /// <summary>
        /// Throw an exception if the specified file path is missing
        /// </summary>
        /// <param name="filePath"></param>
        public static void ThrowIfPathMissing(string filePath)
        {
            // Whitespace-only paths count as missing, the same as null or empty.
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("File path is missing");
        }

        /// <summary>
        /// Throw an exception if the file exists
        /// </summary>
        /// <param name="filePath"></param>
        public static void ThrowIfExists(string filePath)
        {
            ThrowIfPathMissing(filePath);
            // File.Exists returns false for directories and for paths that cannot be accessed, so
            // those pass this check.
            if (System.IO.File.Exists(filePath))
                throw new ArgumentException("File already exists: " + filePath);
        }

        /// <summary>
        /// Throw an exception if the file does not exist
        /// </summary>
        /// <param name="filePath"></param>
        public static void ThrowIfDoesNotExist(string filePath)
        {
            ThrowIfPathMissing(filePath);
            if (!System.IO.File.Exists(filePath))
                throw new ArgumentException("File doesn't exist: " + filePath);
        }

        /// <summary>
        /// Throw an exception if the specified file path does not have the correct extension
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="acceptableExtensions"></param>
        public static void ThrowIfWrongExtension(string filePath, params string[] acceptableExtensions)
        {
            ThrowIfPathMissing(filePath);
            // Calling with no extensions passes an empty array, not null, so every path fails and
            // this always throws.
            if (!HasExtension(filePath, acceptableExtensions))
                throw new ArgumentException("File doesn't have the correct extension: " + filePath);
        }

        /// <summary>
        /// Indicate that the file path has an extension; do not care what it is
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool HasExtension(string filePath)
        {
            // Passing null explicitly makes the params array null rather than empty, which selects
            // the any-extension branch.
            return HasExtension(filePath, null);
        }

        /// <summary>
        /// Indicate whether the specified file path has one of the provided extensions (do not provide acceptable extensions to just check that there is one)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="acceptableExtensions"></param>
        /// <returns></returns>
        public static bool HasExtension(string filePath, params string[] acceptableExtensions)
        {
            // The extension includes its leading period and only the last one counts, so
            // "a.tar.gz" gives ".gz"; no extension gives an empty string.
            string actualExtension = Path.GetExtension(filePath);
            
            // Just check that there is an extension if no acceptable extensions are provided
            if (acceptableExtensions == null)
                return (!string.IsNullOrEmpty(actualExtension));

            // Check the provided acceptable extensions
            foreach (string acceptableExtension in acceptableExtensions)
                if (File.StandardizeExtension(actualExtension) == File.StandardizeExtension(acceptableExtension))
                    return true;

            // An empty acceptable list ends here, so no path matches it.
            return false;
        }

        /// <summary>
        /// Convert the specified file extension to a standard format of lower case and no period at the start
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static string StandardizeExtension(string fileExtension)
        {
            // Every leading period is removed and case is lowered, so ".TXT" and "txt" compare
            // equal; null becomes an empty string.
            return fileExtension?.TrimStart('.').ToLower() ?? "";
        }

    }
}
