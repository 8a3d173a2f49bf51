/*
 * Prints the stored settings of service instance n and overwrites some of them with command-line
 * values or fixed ones. It saves those, then prints the web service address and licence key.
 * Finally it prints the timer and action status read from the instance's folder. Every
 * configuration object is built from the same number n, so all of them address the same instance.
 */
using System;
using TelraLia;

namespace TelraLiaExample
{
    /// <summary>
    /// Reads and changes the files of the installed service instance services\&lt;n&gt;\ beside this
    /// program through the configuration library.
    /// Usage: TelraLiaExample n [dataSource] [logFile] [webServiceUrl]
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // The instance number is required. A missing or non-numeric first argument throws
            // here, before any file is read.
            int n = int.Parse(args[0]);

            var config = new OBRODEXConfig(n);
            var database = config.Database;
            Console.WriteLine("Data source: {0}, table prefix: '{1}', max items per job: {2}", database.ConnString, database.TablePrefix, database.MaxItemsPerJob);
            Console.WriteLine("Stock table sent: {0}, product weight sent: {1}", database.Stock.Update, database.Product.UpdateWeight);
            Console.WriteLine("Log file: '{0}', max size: {1}, all errors to the event log: {2}", config.Log.FilePath, config.Log.FileMaxSize, config.Log.LogAllErrors);
            // An absent optional argument keeps the stored value, so the save below writes it back
            // unchanged.
            database.ConnString = args.Length > 1 ? args[1] : database.ConnString;
            database.MaxItemsPerJob = 100;
            database.Stock.Update = false;
            database.Product.UpdateWeight = false;
            config.Log.FilePath = args.Length > 2 ? args[2] : config.Log.FilePath;
            config.Log.LogAllErrors = true;
            // SaveConfig is called once, after every change to config, database and log has been
            // made. The web service URL belongs to a separate object with its own Save.
            config.SaveConfig();
            Console.WriteLine("Saved: data source {0}, max items per job 100, stock table and product weight off, log file '{1}'", database.ConnString, config.Log.FilePath);

            var service = new OBRODEXServiceConfig(n);
            Console.WriteLine("Web service URL: {0}", service.URL);
            // The URL is changed and saved only when a fourth argument is given.
            if (args.Length > 3)
            {
                service.URL = args[3];
                service.Save();
                Console.WriteLine("Saved web service URL: {0}", service.URL);
            }

            Console.WriteLine("Licence key: '{0}'", new OBRODEXLicenseConfig(n).License);

            // The folder path is built by hand with a trailing backslash, pointing at services\n\
            // beside the program.
            var status = new ServiceStatus(AppDomain.CurrentDomain.BaseDirectory + "services\\" + n + "\\");
            Console.WriteLine("Status: {0} / {1}, timer enabled: {2}, interval: {3} min, last start: {4}, next start: {5}",
                status.CurrentAction, status.CurrentActionStatus, status.TimerEnabled, status.TimerInterval, status.TimerLasStart, status.TimerNextStart);
        }
    }
}
