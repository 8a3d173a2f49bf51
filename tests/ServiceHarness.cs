using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obrodex.Tests
{
    /// <summary>
    /// Runs the service in the test's folder, which holds the built service and its files, in a
    /// domain of its own with obrodex-ws.exe as its entry assembly and obrodex-ws.exe.config as its
    /// configuration, as under mono-service. Its private members are reached by reflection.
    /// </summary>
    internal sealed class ServiceHarness : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static readonly string EventLogFolder = Path.Combine(Folder, "eventlog");

        private readonly AppDomain domain;

        private readonly ServiceHost host;

        static ServiceHarness()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
        }

        public ServiceHarness()
        {
            domain = AppDomain.CreateDomain("service", null, new AppDomainSetup
            {
                ApplicationBase = Folder,
                ConfigurationFile = Path.Combine(Folder, "obrodex-ws.exe.config")
            });
            // Main returns at once without a service host, and leaves the exe as the entry assembly.
            domain.ExecuteAssembly(Path.Combine(Folder, "obrodex-ws.exe"));
            host = (ServiceHost)domain.CreateInstanceAndUnwrap(typeof(ServiceHost).Assembly.FullName, typeof(ServiceHost).FullName);
        }

        /// <summary>
        /// Writes obrodex.config from the shipped one, changed by edit.
        /// </summary>
        public static void WriteConfig(Action<XmlDocument> edit = null)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Folder, "obrodex.config.template"));
            edit?.Invoke(doc);
            doc.Save(Path.Combine(Folder, "obrodex.config"));
        }

        public static void Set(XmlDocument doc, string xpath, string value)
        {
            doc.SelectSingleNode(xpath).InnerText = value;
        }

        public object Call(string name, params object[] args)
        {
            return host.Call(name, args);
        }

        public T Get<T>(string field)
        {
            return (T)host.Get(field);
        }

        public void SetField(string field, object value)
        {
            host.Set(field, value);
        }

        public double TimerInterval
        {
            get { return host.TimerInterval; }
        }

        /// <summary>
        /// OnStart, as the service host calls it; the timer is then left to the test.
        /// </summary>
        public void Start()
        {
            Call("OnStart", new object[] { new string[0] });
            host.HoldTimer();
        }

        /// <summary>
        /// One run of the timer handler behind the licence check, which runs the data exchange: the
        /// licence stand-in refuses, so the job interval that the check would give is set here.
        /// </summary>
        public void Exchange()
        {
            SetField("_jobInterval", 1);
            Call("obrodexScheduler_Elapsed", null, null);
            host.HoldTimer();
        }

        public void Dispose()
        {
            Call("OnStop");
            AppDomain.Unload(domain);
        }

        public static string ShopDataFile
        {
            get { return Path.GetFullPath(Path.Combine(Folder, ConfigurationManager.AppSettings["shopDataFile"])); }
        }

        /// <summary>
        /// Resets the shop's data file to the stand-in's seed data and empties every ERP table.
        /// </summary>
        public static void ResetData()
        {
            File.Copy(Path.Combine(Folder, "shop-seed.xml"), ShopDataFile, true);
            foreach (Match table in Regex.Matches(File.ReadAllText(Path.Combine(Folder, "obrodex-erp.sql")), @"CREATE TABLE IF NOT EXISTS (\w+)"))
            {
                Sql("DELETE FROM " + table.Groups[1].Value);
            }
        }

        public static DataSet Shop()
        {
            var shop = new DataSet();
            shop.ReadXml(ShopDataFile, XmlReadMode.ReadSchema);
            return shop;
        }

        public static void Sql(string sql)
        {
            using (var connection = new OdbcConnection("DSN=OBRODEX01"))
            using (var command = new OdbcCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public static DataTable Rows(string sql)
        {
            using (var connection = new OdbcConnection("DSN=OBRODEX01"))
            using (var adapter = new OdbcDataAdapter(sql, connection))
            {
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        public static string Log
        {
            get { return File.Exists(Path.Combine(Folder, "obrodex.log")) ? File.ReadAllText(Path.Combine(Folder, "obrodex.log")) : string.Empty; }
        }
    }
}

namespace Obrodex.Tests
{
    /// <summary>
    /// The service instance inside its own domain.
    /// </summary>
    public sealed class ServiceHost : MarshalByRefObject
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private readonly BrataNo.BrataNo service = new BrataNo.BrataNo();

        public object Call(string name, object[] args)
        {
            MethodInfo method = typeof(BrataNo.BrataNo).GetMethods(Private)
                .Where(m => m.Name == name && m.GetParameters().Length == args.Length
                    && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
                .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(object)))
                .First();
            try
            {
                return method.Invoke(service, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public object Get(string field)
        {
            return typeof(BrataNo.BrataNo).GetField(field, Private).GetValue(service);
        }

        public void Set(string field, object value)
        {
            typeof(BrataNo.BrataNo).GetField(field, Private).SetValue(service, value);
        }

        public double TimerInterval
        {
            get { return ((System.Timers.Timer)Get("obrodexScheduler")).Interval; }
        }

        public void HoldTimer()
        {
            ((System.Timers.Timer)Get("obrodexScheduler")).Enabled = false;
        }
    }
}
