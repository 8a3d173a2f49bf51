/*
 * Holds the options that Logger reads. File logging is switched on only by the constructor, and
 * only when the name given is non-empty and has an extension.
 */
using System.IO;

namespace BrataNo
{
    public class LogSettings
    {
        public LogSettings(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName)
                &&
                Path.HasExtension(fileName))
            {
                EnableFileLogging = true;
                FileName = fileName;
     
            }
        }

        public bool EnableFileLogging{ get; private set;}

        public string FileName { get;  private set; }

        public bool EnableEventLogLogging { get; set; }

        public string ServiceName { get; set; }

        public int MaxFileSize { get; set; }
    }

}
