/*
 * Holds the service's status as an XML document loaded from the status file, keeping one field per
 * child element and exposing each element's text as a typed property. When loading fails, the
 * constructor builds a default document in memory with idle values and current times. Numeric,
 * boolean and date getters fall back to 0, false or the current time when an element is missing or
 * its text does not parse; the string properties read and write the element directly.
 */
using System;
using System.Xml;
using System.Globalization;


namespace TelraLia
{
    public class ServiceStatus
    {
        private XmlNode timerEnabled;
        private XmlNode timerLasStart;
        private XmlNode timerNextStart;
        private XmlNode timerInterval;
        private XmlNode currentAction;
        private XmlNode itemsInCurrentAction;
        private XmlNode currentActionStatus;
        private XmlNode currentDataset;
        private XmlDocument file;
        /// <summary>
        /// Public, static and writable, so a change affects every ServiceStatus constructed
        /// afterwards.
        /// </summary>
        public static string fileName = "obrodex.status";

        public Boolean TimerEnabled
        {
            get
            {
                try
                {
                    // Boolean.Parse ignores case, so the True or False written by the setter reads
                    // back; a missing element throws inside the try and gives false.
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
                    // Parsing here and the G format in the setter both use the current culture, so
                    // a value written under one culture may fail to parse under another and then
                    // read as the current time, which differs on every call.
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

        public Int32 TimerInterval
        {
            get
            {
                try
                {
                    // Written with the invariant culture but parsed with the current one; missing
                    // or non-numeric text gives 0.
                    return Int32.Parse(timerInterval.InnerText);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                timerInterval.InnerText = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public String CurrentAction
        {
            get
            {
                // No fallback here: the currentaction element must exist, as it does after
                // LoadDefault.
                return currentAction.InnerText;
            }
            set
            {
                currentAction.InnerText = value;
            }
        }

        public Int32 ItemsInCurrentAction
        {
            get
            {
                try
                {
                    // Same fallback as TimerInterval: 0 for a missing element or non-numeric text.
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

        public String CurrentActionStatus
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
        public String CurrentDataset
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
        /// path is joined directly to fileName, so it must end with a separator, e.g. "C:\svc\"
        /// gives "C:\svc\obrodex.status".
        /// </summary>
        public ServiceStatus(String path)
        {
            string loadPath = path + fileName;
            try
            {
                file = new XmlDocument();
                file.XmlResolver = null;
                file.Load(loadPath);
                XmlNode root = file.DocumentElement;
                // XPath names are case-sensitive, so the file must use these exact names,
                // including the mixed-case itemsincurrentAction and timerNextStart; a missing
                // element leaves its field null without triggering the defaults.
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
                // Reached when loading or reading the root fails; every node field is then
                // replaced by the default elements.
                LoadDefault();
            }
        }

        public void SaveFile()
        {
        }

        /// <summary>
        /// Each element field is assigned before its property setter runs, because the setters
        /// write into that field; the order in which children are appended does not matter. Any
        /// exception is swallowed, keeping whatever fields were set up to that point.
        /// </summary>
        private void LoadDefault()
        {
            try
            {
                file = new XmlDocument();
                XmlNode root = file.CreateElement("Status");

                timerEnabled = file.CreateElement("timerenabled");
                TimerEnabled = false;
                root.AppendChild(timerEnabled);

                timerLasStart = file.CreateElement("timerlaststart");
                TimerLasStart = DateTime.Now;
                root.AppendChild(timerLasStart);

                timerInterval = file.CreateElement("timerinterval");
                TimerInterval = 0;
                root.AppendChild(timerInterval);

                currentAction = file.CreateElement("currentaction");
                CurrentAction = "IDLE";
                root.AppendChild(currentAction);

                itemsInCurrentAction = file.CreateElement("itemsincurrentAction");
                ItemsInCurrentAction = 0;
                root.AppendChild(itemsInCurrentAction);

                currentActionStatus = file.CreateElement("currentactionstatus");
                CurrentActionStatus = "IDLE";
                root.AppendChild(currentActionStatus);

                currentDataset = file.CreateElement("currentdataset");
                CurrentDataset = "Nothing to Send";
                root.AppendChild(currentDataset);

                timerNextStart = file.CreateElement("timerNextStart");
                root.AppendChild(timerNextStart);
                TimerNextStart = DateTime.Now;
                // The root is added last and becomes the document element.
                file.AppendChild(root);
            }
            catch
            {
            }
        }
    }
}
