/*
 * Installer picked up by the install tooling that registers the service as an automatically
 * started LocalSystem service, points its configuration at an Access database, and removes it
 * again. The install step writes either an ODBC system DSN name or a direct driver connection
 * string into obrodex.config next to the assembly, and records that value and the service name in
 * savedState. The uninstall step reads those values back and refuses to proceed when the parent
 * folder holds three or more subfolders. Otherwise it stops the service and then removes the DSN
 * named in the config.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using BrataNo.Properties;
using System.Xml;
using System.ServiceProcess;

namespace BrataNo
{
    [RunInstaller(true)]
    public class OBRODEXInstaller : Installer
    {
        /// <summary>
        /// Stored in savedState under the key instanses at install time.
        /// </summary>
        private const int instans = 0;
        private readonly ServiceInstaller obrodexInstaller;
        private readonly ServiceProcessInstaller processInstaller;
        private IContainer components;


        public OBRODEXInstaller()
        {

            InitializeComponent();

            processInstaller = new ServiceProcessInstaller();
            obrodexInstaller = new ServiceInstaller();

            processInstaller.Account = ServiceAccount.LocalSystem;
            // The service name set here is the default, and OnBeforeUninstall may replace it with
            // a saved or parsed name.
            obrodexInstaller.StartType = ServiceStartMode.Automatic;
            obrodexInstaller.ServiceName = "OBRODEX01";

            Installers.Add(processInstaller);
            Installers.Add(obrodexInstaller);

        }

        /// <summary>
        /// If the service control manager already knows the service name, both installers are
        /// dropped so that installing again only refreshes the configuration and the data source
        /// rather than registering the service twice.
        /// </summary>
        protected override void OnBeforeInstall(IDictionary savedState)
        {

            try
            {
                var sc = new ServiceController { ServiceName = obrodexInstaller.ServiceName };
                sc.Refresh();
                // Status asks the service control manager, which throws for a service that is not
                // registered yet, so a first install keeps both installers.
                _ = sc.Status;
                Installers.Remove(processInstaller);
                Installers.Remove(obrodexInstaller);
            }
            catch
            {


            }

            base.OnBeforeInstall(savedState);
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {

            // rootFolder is the assembly's folder with a trailing backslash, so file names are
            // appended to it directly.
            string rootFolder = String.Format("{0}\\", System.IO.Directory.GetParent(Context.Parameters["assemblypath"]).FullName);

            try
            {
                   var doc = new XmlDocument();
                   doc.Load(rootFolder + "obrodex.config");

                    XmlNode root = doc.DocumentElement;
                    XmlNode connNode = root.SelectSingleNode("database/connString");
                    // Fallback connection string that stays in use when the DSN cannot be added.
                    // Uid and Pwd are left empty.
                    string dbCon = @"Driver={Microsoft Access Driver (*.mdb)};Dbq=" + rootFolder + "DWIDB.mdb;Uid=;Pwd=;";
                    try
                    {
                        // The DSN is named after the service. On success the config holds just
                        // that name, which ServiceName reads back at uninstall as text with no
                        // ';'.
                        if (ODBCHelper.AddSystemDSN(obrodexInstaller.ServiceName, rootFolder + "DWIDB.mdb"))
                        {
                            dbCon = obrodexInstaller.ServiceName;
                        }
                    }
                    catch
                    {
                        MessageBox.Show(String.Format("Registering database in System-DSN failed\nUsing the default connectionstring :\n{0} \n\nIf you want to use the system-dsn\nplease configure it manual after this installation", dbCon));
                    }


                    connNode.InnerText = dbCon;
                    doc.Save(rootFolder + "obrodex.config");


                // dbCon is recorded only when the config was loaded and saved. OnAfterUninstall
                // removes the DSN only if this key is present.
                savedState.Add("dbCon", dbCon);


            }
            catch (Exception ex)

            {
                // Any failure with the config file is shown to the user but does not stop the
                // install.
                MessageBox.Show("Install completed. " + ex.Message);
            }



            // Recorded even when the config step failed. OnBeforeUninstall uses Servicename to
            // choose which service to act on.
            savedState.Add("instanses", instans);
            savedState.Add("Servicename", obrodexInstaller.ServiceName);


            base.OnAfterInstall(savedState);

        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {

            var parentDi = new System.IO.DirectoryInfo(System.IO.Directory.GetParent(Context.Parameters["assemblypath"]).FullName);
            // Counts the folders in the parent of the install folder, this one included. With
            // three or more, both installers are dropped and the else branch below throws, which
            // blocks the uninstall.
            if (parentDi.Exists && parentDi.Parent.Exists && parentDi.Parent.GetDirectories().Length > 2)
            {

                Installers.Remove(processInstaller);
                Installers.Remove(obrodexInstaller);

            }

            if (parentDi.Exists && parentDi.Parent.Exists && parentDi.Parent.GetDirectories().Length < 3)
            {
                try
                {
                    string rootFolder = String.Format("{0}\\", System.IO.Directory.GetParent(Context.Parameters["assemblypath"]).FullName);
                    XmlDocument doc = new XmlDocument();
                    doc.Load(rootFolder + "obrodex.config");
                    XmlNode root = doc.DocumentElement;
                    XmlNode connNode = root.SelectSingleNode("database/connString");
                    // The DSN name taken from the config is kept for OnAfterUninstall. Calling
                    // ServiceName also renames obrodexInstaller, until a saved Servicename
                    // overrides it below.
                    savedState.Add("dbConAfter", ServiceName(connNode.InnerText));
                }
                catch
                {

                }

                if (savedState["Servicename"] != null)
                {
                    obrodexInstaller.ServiceName = savedState["Servicename"].ToString();
                }

            }
            else
            {
                throw new WarningException(String.Format("Your have to remove the other services you have installed\n or remove the folders you added to the {0} folder", parentDi.Parent.FullName));
            }


            {

                try
                {
                    // Stops the service if it reports that it can be stopped. Any error, such as
                    // an unknown service name, is ignored.
                    var sc = new ServiceController { ServiceName = obrodexInstaller.ServiceName };
                    if (sc.CanStop)
                    {
                        sc.Stop();
                    }

                }

                catch
                {

                }
            }

            base.OnBeforeUninstall(savedState);


        }


        protected override void OnAfterUninstall(IDictionary savedState)
        {

            try
            {
                // Both keys must be present: dbCon shows that the install wrote a connection, and
                // dbConAfter names the DSN to remove.
                if (savedState["dbCon"] != null && savedState["dbConAfter"] != null)
                {
                        ODBCHelper.RemoveSystemDSN(savedState["dbConAfter"].ToString());
                }
            }
            catch
            {

            }

            base.OnAfterUninstall(savedState);

        }

        /// <summary>
        /// Takes the value of the first DSN= part of a connection string, e.g.
        /// "DSN=OBRODEX01;Uid=;" gives "OBRODEX01". Text with no ';' is used as it is, and a
        /// malformed DSN part leaves the whole text unchanged.
        /// </summary>
        private  string ServiceName(string nodeText)
        {

            var serviceName = nodeText;

            if (serviceName.Split(';').Length > 1)
            {
                string[] parts = serviceName.Split(';');

                foreach (var t in parts)
                {
                    if (t.ToUpper().StartsWith("DSN="))
                    {
                        string[] s = t.Split('=');

                        if (s.Length != 2)
                        {
                            break;
                        }

                        serviceName = s[1];

                        break;
                    }
                }
            }

            // Side effect: the installer's service name becomes the parsed value.
            obrodexInstaller.ServiceName = serviceName;

            return serviceName;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion


    }
}
