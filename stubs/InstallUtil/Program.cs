// Stand-in for InstallUtil: Mono's installutil leaves Installer.Context unset and its base
// Installer does not run the hooks. This loads the assembly, creates its [RunInstaller(true)]
// installers, sets Context with assemblypath and runs install (OnBeforeInstall, the child
// installers, OnAfterInstall, Commit) or, with /u, uninstall (OnBeforeUninstall, the child
// installers, OnAfterUninstall), keeping the saved state in <assembly>.InstallState beside it.
// There is no service control manager here: a child installer that needs one is reported and
// passed over.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace InstallUtil
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            bool uninstall = args[0] == "/u";
            string path = Path.GetFullPath(args.Last());
            string stateFile = Path.ChangeExtension(path, ".InstallState");
            var installers = Assembly.LoadFrom(path).GetTypes()
                .Where(t => typeof(Installer).IsAssignableFrom(t)
                    && t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller))
                .Select(t => (Installer)Activator.CreateInstance(t));
            IDictionary savedState = uninstall && File.Exists(stateFile) ? Load(stateFile) : new Hashtable();
            try
            {
                foreach (Installer installer in installers)
                {
                    installer.Context = new InstallContext();
                    installer.Context.Parameters["assemblypath"] = path;
                    Hook(installer, uninstall ? "OnBeforeUninstall" : "OnBeforeInstall", savedState);
                    foreach (Installer child in installer.Installers)
                    {
                        Console.WriteLine("{0}: no service control manager here, not {1}.", child.GetType().Name, uninstall ? "unregistered" : "registered");
                    }
                    Hook(installer, uninstall ? "OnAfterUninstall" : "OnAfterInstall", savedState);
                    if (!uninstall)
                    {
                        Hook(installer, "OnCommitting", savedState);
                        Hook(installer, "OnCommitted", savedState);
                    }
                }
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("{0} failed: {1}", uninstall ? "Uninstall" : "Install", ex.InnerException.Message);
                return 1;
            }
            if (uninstall)
            {
                File.Delete(stateFile);
            }
            else
            {
                using (Stream file = File.Create(stateFile))
                {
                    new BinaryFormatter().Serialize(file, savedState);
                }
            }
            Console.WriteLine("{0} completed.", uninstall ? "Uninstall" : "Install");
            return 0;
        }

        private static void Hook(Installer installer, string name, IDictionary savedState)
        {
            typeof(Installer).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { savedState });
        }

        private static IDictionary Load(string stateFile)
        {
            using (Stream file = File.OpenRead(stateFile))
            {
                return (IDictionary)new BinaryFormatter().Deserialize(file);
            }
        }
    }
}
