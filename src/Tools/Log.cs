using System;
using System.IO;
using System.Reflection;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides logging functions
    /// </summary>
    public class Log
    {
        private string _appName;
        private string _title;
        private string _directoryPath;
        private string _fileName;
        private string _legend;

        /// <summary>
        /// Initialise the log
        /// </summary>
        public Log()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = assembly.GetName();
            AppName = assemblyName.Name;
            AppVersion = assemblyName.Version.ToString();
            AppFilePath = assembly.Location;

            DirectoryPath = Path.GetTempPath();
            Title = null;
            Legend = null;
            FileName = null;
        }

        /// <summary>
        /// Is logging activated?
        /// </summary>
        public bool IsOn { get; private set; }

        /// <summary>
        /// Have any log entries been made?
        /// </summary>
        public bool HasEntries { get; private set; }

        /// <summary>
        /// When the first entry date &amp; time occurred
        /// </summary>
        public DateTime FirstEntryDateTime { get; private set; }

        /// <summary>
        /// Get or set the app name
        /// </summary>
        public string AppName
        {
            get => _appName;
            set
            {
                if (!HasEntries)
                    _appName = value;
            }
        }

        /// <summary>
        /// Get the app version
        /// </summary>
        public string AppVersion { get; private set; }

        /// <summary>
        /// Get the app file path (this executable)
        /// </summary>
        public string AppFilePath { get; private set; }

        /// <summary>
        /// Get or set the log title
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (!HasEntries)
                    _title = value;
            }
        }

        /// <summary>
        /// Get or set the log output directory
        /// </summary>
        public string DirectoryPath
        {
            get => _directoryPath;
            set
            {
                if (!HasEntries)
                    _directoryPath = value;
            }
        }

        /// <summary>
        /// Get or set the log output file name
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                if (!HasEntries)
                    _fileName = value;
            }
        }

        /// <summary>
        /// File path built from the directory path &amp; file name
        /// </summary>
        public string FilePath
        {
            get => DirectoryPath + FileName;
        }

        /// <summary>
        /// Description displayed in the log introduction
        /// </summary>
        public string Legend
        {
            get => _legend;
            set
            {
                if (!HasEntries)
                    _legend = value;
            }
        }

        /// <summary>
        /// Turn logging on provided value is true, otherwise turn logging off
        /// </summary>
        /// <param name="value"></param>
        public void TurnOn(bool value)
        {
            IsOn = value;

            // Log on/off but only if we've already started the log (otherwise it'll start it!)
            if (HasEntries)
            {
                string text = "*** LOG TURNED " + (IsOn ? "ON" : "OFF") + " ***";
                WriteSubsequentEntry(text);
            }
        }

        /// <summary>
        /// Turn logging on
        /// </summary>
        public void TurnOn()
        {
            TurnOn(true);
        }

        /// <summary>
        /// Turn logging off
        /// </summary>
        public void TurnOff()
        {
            TurnOn(false);
        }

        /// <summary>
        /// Add a log entry
        /// </summary>
        /// <param name="text"></param>
        public void AddEntry(string text)
        {
            // Log only when it has been activated
            if (IsOn)
            {
                if (!HasEntries)
                {
                    FirstEntryDateTime = DateTime.Now;
                    SetTitleIfNull();
                    SetFileNameIfNull();
                    WriteFirstEntry(text);
                }
                else
                    WriteSubsequentEntry(text);

                HasEntries = true;
            }
        }

        /// <summary>
        /// Add text as the first entry in the log
        /// </summary>
        /// <param name="text"></param>
        private void WriteFirstEntry(string text)
        {
            text = CreateIntroduction() + text + "\n";
            System.IO.File.WriteAllText(FilePath, text);
        }

        /// <summary>
        /// Add text as a subsequent entry in the log
        /// </summary>
        /// <param name="text"></param>
        private void WriteSubsequentEntry(string text)
        {
            using (StreamWriter writer = new StreamWriter(FilePath, true))
                writer.WriteLine(text);
        }

        /// <summary>
        /// Update the log title if it hasn't been set previously
        /// </summary>
        private void SetTitleIfNull()
        {
            if (Title == null)
            {
                string format = "yyyy-MM-dd HH:mm:ss.ffff";
                Title = AppName + " log " + FirstEntryDateTime.ToString(format);
            }
        }

        /// <summary>
        /// Update the file name if it hasn't been set previously
        /// </summary>
        private void SetFileNameIfNull()
        {
            if (FileName == null)
            {
                string format = "yyyyMMdd-HHmmss-ffff";
                FileName = AppName + "Log-" + FirstEntryDateTime.ToString(format) + ".txt";
            }
        }

        /// <summary>
        /// Create an introduction for the log
        /// </summary>
        private string CreateIntroduction()
        {
            string headingDivider = "*****************************************";

            // Create the introduction
            string entry = headingDivider + "\n";
            entry += Title + "\n";
            entry += headingDivider + "\n\n";
            entry += AppName + " version " + AppVersion + "\n";
            entry += AppFilePath + "\n\n";
            entry += (string.IsNullOrEmpty(Legend) ? "" : Legend + "\n\n");
            entry += headingDivider + "\n\n";

            return entry;
        }
    }
}
