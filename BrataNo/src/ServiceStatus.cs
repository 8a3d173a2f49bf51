/*
 * Keeps the service's timer and progress state in an XML file named obrodex.status. The
 * constructor loads the file and caches one XmlNode per value. The properties read and write the
 * text of those nodes, and nothing reaches disk until SaveFile is called. Getters for numbers,
 * dates and the flag fall back to a default when the text does not parse. A file that cannot be
 * loaded is rebuilt from defaults and saved.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;

namespace BrataNo
{
    public class ServiceStatus
    {
        private XmlNode timerEnabled;

        private XmlNode timerLasStart;

        private XmlNode timerInterval;

        private XmlNode currentAction;

        private XmlNode itemsInCurrentAction;

        private XmlNode currentActionStatus;

        private XmlNode currentDataset;

        private XmlNode timerNextStart;

        private readonly string filePath = "";

        /// <summary>
        /// Public and static, so changing it affects every instance created afterwards.
        /// </summary>
        public static string fileName = "obrodex.status";

        private XmlDocument file;

        public bool TimerEnabled
        {
            get
            {
                try
                {
                    // Text that cannot be parsed, or a node missing from a loaded file, gives
                    // false instead of an exception.
                    return Boolean.Parse(timerEnabled.InnerText);
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                timerEnabled.InnerText = value.ToString();
            }
        }
        public DateTime TimerLasStart
        {
            get
            {
                try
                {
                    // DateTime.Parse uses the current culture, as the "G" format in the setter
                    // does. A bad value returns the current time, so the result changes from one
                    // read to the next.
                    return DateTime.Parse(timerLasStart.InnerText);
                }
                catch
                {
                    return DateTime.Now;
                }


            }
            set
            {
                timerLasStart.InnerText = value.ToString("G");
            }
        }
        public int TimerInterval
        {
            get
            {
                try
                {
                    return Int32.Parse(timerInterval.InnerText);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                // Written with the invariant culture but parsed with the current one. Plain digit
                // strings read back the same either way.
                timerInterval.InnerText = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        public string CurrentAction
        {
            get
            {
                // Unlike the parsed properties, the text properties throw if the node was missing
                // from a loaded file.
                return currentAction.InnerText;
            }
            set
            {
                currentAction.InnerText = value;
            }
        }
        public int ItemsInCurrentAction
        {
            get
            {
                try
                {
                    return Int32.Parse(itemsInCurrentAction.InnerText);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                itemsInCurrentAction.InnerText = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        public string CurrentActionStatus
        {
            get
            {
                return currentActionStatus.InnerText;
            }
            set
            {
                currentActionStatus.InnerText = value;
            }
        }
        public string CurrentDataset
        {
            get
            {
                return currentDataset.InnerText;
            }
            set
            {
                currentDataset.InnerText = value;
            }
        }

        public DateTime TimerNextStart
        {
            get
            {
                try
                {
                    return DateTime.Parse(timerNextStart.InnerText);
                }
                catch
                {
                    return DateTime.Now;
                }


            }
            set
            {
                timerNextStart.InnerText = value.ToString("G");
            }
        }

        /// <summary>
        /// path is the folder of the file, with or without a trailing separator. A missing or
        /// unreadable file is replaced by defaults and saved straight away.
        /// </summary>
        public ServiceStatus(string path)
        {
            // Path.Combine adds a separator when path lacks one; for example, C:\svc becomes
            // C:\svc\obrodex.status.
            filePath = Path.Combine(path, fileName);
            try
            {
                file = new XmlDocument();
                file.Load(filePath);
                XmlNode root = file.DocumentElement;

                // Element names are case-sensitive and must match the ones LoadDefault writes,
                // including itemsincurrentAction and timerNextStart.
                timerEnabled = root.SelectSingleNode("timerenabled");
                timerLasStart = root.SelectSingleNode("timerlaststart");
                timerInterval = root.SelectSingleNode("timerinterval");
                currentAction = root.SelectSingleNode("currentaction");
                itemsInCurrentAction = root.SelectSingleNode("itemsincurrentAction");
                currentActionStatus = root.SelectSingleNode("currentactionstatus");
                currentDataset = root.SelectSingleNode("currentdataset");
                timerNextStart = root.SelectSingleNode("timerNextStart");
            }
            catch
            {

                // Only a failed load or a missing root element ends up here. Missing child
                // elements do not throw; their fields stay null.
                LoadDefault();
                SaveFile();
            }
        }

        public void SaveFile()
        {
            try
            {
                file.Save(filePath);

            }
            catch
            {
                // If saving fails, the in-memory values are replaced by defaults and saving is
                // tried again. A failure on that second attempt reaches the caller.
                LoadDefault();
                file.Save(filePath);
            }
        }

        private void LoadDefault()
        {
            try
            {

                file = new XmlDocument();
                XmlNode root = file.CreateElement("Status");
                timerEnabled = file.CreateElement("timerenabled");
                // Each setter runs after its node is created, because the setters write into the
                // cached fields.
                TimerEnabled = false;
                root.AppendChild(timerEnabled);

                timerLasStart = file.CreateElement("timerlaststart");
                TimerLasStart = DateTime.Now;
                root.AppendChild(timerLasStart);

                timerInterval = file.CreateElement("timerinterval");
                TimerInterval = 0;
                root.AppendChild(timerInterval);

                currentAction = file.CreateElement("currentaction");
                CurrentAction = "Nothing";
                root.AppendChild(currentAction);

                itemsInCurrentAction = file.CreateElement("itemsincurrentAction");
                ItemsInCurrentAction = 0;
                root.AppendChild(itemsInCurrentAction);

                currentActionStatus = file.CreateElement("currentactionstatus");
                CurrentActionStatus = "Nothing";
                root.AppendChild(currentActionStatus);

                currentDataset = file.CreateElement("currentdataset");
                CurrentDataset = "Nothing to send";
                root.AppendChild(currentDataset);

                timerNextStart = file.CreateElement("timerNextStart");
                root.AppendChild(timerNextStart);
                TimerNextStart = DateTime.Now;


                // Attaching the root makes Status the document element that the constructor reads
                // back.
                file.AppendChild(root);
            }
            catch
            {

            }


        }
    }
}
