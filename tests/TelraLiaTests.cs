/*
 * Tests the TelraLia library's config classes, which read and write the files a service instance
 * keeps under services/<n>/ beside the test assembly. The instance number passed to a constructor
 * selects the folder, and Instance wipes that folder so each test begins empty. Covered are
 * obrodex.config creation, upgrade and save, DatabaseSettings and LogSettings parsing and
 * write-back, the licence file, the web service URL, and reading a status file that
 * BrataNo.ServiceStatus wrote. AccessDbTableNames prefix lookup is covered last.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using TelraLia;
using TelraLia.Config;
using Xunit;

namespace Obrodex.Tests
{
    /// <summary>
    /// The library works on services/&lt;n&gt;/ beside the program, with backslash paths that
    /// MONO_IOMAP maps.
    /// </summary>
    public class TelraLiaTests
    {
        /// <summary>
        /// Deletes and recreates the folder so no file from an earlier run is read. The returned
        /// path ends in a slash, so callers append file names directly.
        /// </summary>
        private static string Instance(int n)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory + "services/" + n + "/";
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The template is loaded and edited only in memory, and the database element is returned.
        /// DatabaseSettings setters therefore write into this node, and tests can inspect it
        /// without touching disk.
        /// </summary>
        private static XmlNode DatabaseNode(Action<XmlDocument> edit)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(ServiceHarness.Folder, "obrodex.config.template"));
            edit(doc);
            return doc.SelectSingleNode("configuration/database");
        }

        [Fact]
        public void ConfigIsCreatedUpgradedAndSaved()
        {
            string file = Instance(1) + "obrodex.config";
            // No config file exists yet, so one is created with defaults, such as the
            // "obrodexAccess" connection string and ProductFee switched on.
            var config = new OBRODEXConfig(1);
            Assert.Equal("obrodexAccess", config.Database.ConnString);
            Assert.True(config.Database.ProductFee.Update);

            // Removes one product field and the log size node from the saved file, so the next
            // load has to add them back.
            var doc = new XmlDocument();
            doc.Load(file);
            var field = doc.SelectSingleNode("//table[@name='OBRODEXProduct']/field[@name='DeliverTimeNotInStock']");
            field.ParentNode.RemoveChild(field);
            var size = doc.SelectSingleNode("//log/fileMaxSize");
            size.ParentNode.RemoveChild(size);
            doc.Save(file);
            config = new OBRODEXConfig(1);
            string upgraded = File.ReadAllText(file);
            // The upgrade restores the field as checked and the size as 0.
            Assert.Contains("<field name=\"DeliverTimeNotInStock\" checked=\"true\" />", upgraded);
            Assert.Contains("<fileMaxSize>0</fileMaxSize>", upgraded);

            config.Database.TablePrefix = "x_";
            config.Database.AutoDeleteNotUpdatedRows = true;
            config.Database.Stock.Update = false;
            config.Database.Product.UpdateWeight = false;
            config.Log.FilePath = "obrodex.log";
            // Round trip: the edited values come back after a reload, and ProductName, which was
            // never touched, stays on.
            config.SaveConfig();
            config = new OBRODEXConfig(1);
            Assert.Equal("x_", config.Database.TablePrefix);
            Assert.True(config.Database.AutoDeleteNotUpdatedRows);
            Assert.False(config.Database.Stock.Update);
            Assert.False(config.Database.Product.UpdateWeight);
            Assert.True(config.Database.Product.UpdateProductName);
            Assert.Equal("obrodex.log", config.Log.FilePath);

            // A save that fails once keeps the edits for the next one.
            File.Delete(file);
            // A directory with the file's name makes the first save fail. SaveConfig must not
            // throw here, and the next save still writes the y_ change.
            Directory.CreateDirectory(file);
            config.Database.TablePrefix = "y_";
            config.SaveConfig();
            Directory.Delete(file);
            config.SaveConfig();
            Assert.Equal("y_", new OBRODEXConfig(1).Database.TablePrefix);
        }

        [Fact]
        public void DatabaseSettingsReadValuesByTheirRules()
        {
            // DatabaseSettings reads the value as a decimal with a floor of 1. 0 and text become
            // 1, 9000 is capped at 5000, and a missing node gives 250.
            foreach (var (value, expected) in new[] { ("0", 1M), ("9000", 5000M), ("abc", 1M), (null, 250M) })
            {
                var settings = new DatabaseSettings(DatabaseNode(doc =>
                {
                    var node = doc.SelectSingleNode("//maxItemsPerJob");
                    if (value == null)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
                    else
                    {
                        node.InnerText = value;
                    }
                }));
                Assert.Equal(expected, settings.MaxItemsPerJob);
            }
            // Saved with a point, read back the same on a culture with a comma decimal.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 12.5 written with a point still reads as 12.5 under de-DE, and the finally block
                // restores the culture.
                Assert.Equal(12.5M, new DatabaseSettings(DatabaseNode(doc => ServiceHarness.Set(doc, "//maxItemsPerJob", "12.5"))).MaxItemsPerJob);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // Empties the decimal delimiter, and removes the prefix node, the autoDelete attribute
            // and the Price Avance field.
            var database = DatabaseNode(doc =>
            {
                ServiceHarness.Set(doc, "//decimalDelimiter", "");
                var prefix = doc.SelectSingleNode("//tablePrefix");
                prefix.ParentNode.RemoveChild(prefix);
                doc.SelectSingleNode("//update").Attributes.RemoveNamedItem("autoDeleteNotUpdatedRows");
                var field = doc.SelectSingleNode("//table[@name='OBRODEXPrice']/field[@name='Avance']");
                field.ParentNode.RemoveChild(field);
            });
            var db = new DatabaseSettings(database);
            // The setter applies the same 5000 cap and writes the result into the XML node.
            db.MaxItemsPerJob = 9000;
            Assert.Equal("5000", database.SelectSingleNode("maxItemsPerJob").InnerText);
            // An empty element is read as empty; a missing one gives the default and is not created.
            Assert.Equal("", db.DecimalDelimiter);
            Assert.Equal("dd-mm-yyyy hh:mi:ss", db.DateTimeFormat);
            // With the prefix node gone the setter creates nothing, so the node stays absent.
            db.TablePrefix = "x_";
            Assert.Null(database.SelectSingleNode("tablePrefix"));
            // With the attribute removed, setting true does not stick and the getter still reads
            // false.
            db.AutoDeleteNotUpdatedRows = true;
            Assert.False(db.AutoDeleteNotUpdatedRows);
            // A field without a node counts as switched on, and switching it off creates no node.
            Assert.True(db.Price.UpdateAvance);
            db.Price.UpdateAvance = false;
            Assert.True(db.Price.UpdateAvance);
        }

        [Fact]
        public void LogSettingsFallBackForUnparsableValues()
        {
            var doc = new XmlDocument();
            // "yes" is not read as true, "big" gives 0, and a missing filePath reads as an empty
            // string.
            doc.LoadXml("<log><logAllErrors>yes</logAllErrors><fileMaxSize>big</fileMaxSize></log>");
            var log = new LogSettings(doc.DocumentElement);
            Assert.False(log.LogAllErrors);
            Assert.Equal(0, log.FileMaxSize);
            Assert.Equal("", log.FilePath);
        }

        [Fact]
        public void LicenceFileIsReadWithAnEmptySkeletonAsFallback()
        {
            string file = Instance(2) + "obrodex-license.lic";
            // A file without an OBRODEXLicenseKey element reads as an empty licence. Save writes
            // the skeleton, and the comparison strips newlines and indentation.
            File.WriteAllText(file, "<OBRODEX><Other /></OBRODEX>");
            var licence = new OBRODEXLicenseConfig(2);
            Assert.Equal("", licence.License);
            licence.Save();
            Assert.Equal("<OBRODEX><OBRODEXLicenseKey /></OBRODEX>", File.ReadAllText(file).Replace("\n", "").Replace("  ", ""));
            File.Copy(Path.Combine(ServiceHarness.Folder, "obrodex-license.lic"), file, true);
            Assert.Equal("", new OBRODEXLicenseConfig(2).License);
        }

        [Fact]
        public void WebServiceUrlIsReadAndSaved()
        {
            string file = Instance(3) + "obrodex-ws.exe.config";
            File.Copy(Path.Combine(ServiceHarness.Folder, "obrodex-ws.exe.config"), file);
            // The URL comes from the copied program config and survives a save and reload.
            var service = new OBRODEXServiceConfig(3);
            Assert.Equal("http://127.0.0.1:18733/OBRODEXWebService.asmx", service.URL);
            service.URL = "http://127.0.0.1:18734/OBRODEXWebService.asmx";
            service.Save();
            Assert.Equal("http://127.0.0.1:18734/OBRODEXWebService.asmx", new OBRODEXServiceConfig(3).URL);

            // An appSettings section without the URL entry, and a missing file, both give the same
            // built-in default address.
            File.WriteAllText(file, "<configuration><appSettings><add key=\"x\" /></appSettings></configuration>");
            Assert.Equal("http://obrodex01.vendor.example/shop5/2.050/OBRODEXWebService.asmx", new OBRODEXServiceConfig(3).URL);
            File.Delete(file);
            Assert.Equal("http://obrodex01.vendor.example/shop5/2.050/OBRODEXWebService.asmx", new OBRODEXServiceConfig(3).URL);
        }

        [Fact]
        public void StatusWrittenByTheServiceIsRead()
        {
            string folder = Instance(4);
            // Written by the service's BrataNo class and read by TelraLia's, so both must agree on
            // the file's layout.
            var written = new BrataNo.ServiceStatus(folder) { CurrentAction = "Data exchange", TimerInterval = 5, TimerEnabled = true };
            written.SaveFile();
            var status = new TelraLia.ServiceStatus(folder);
            Assert.Equal("Data exchange", status.CurrentAction);
            Assert.Equal(5, status.TimerInterval);
            Assert.True(status.TimerEnabled);

            // An unparsable interval reads as 0. A missing file gives "IDLE", where BrataNo starts
            // from "Nothing".
            File.WriteAllText(folder + "obrodex.status", "<Status><timerinterval>x</timerinterval></Status>");
            Assert.Equal(0, new TelraLia.ServiceStatus(folder).TimerInterval);
            File.Delete(folder + "obrodex.status");
            Assert.Equal("IDLE", new TelraLia.ServiceStatus(folder).CurrentAction);
        }

        [Fact]
        public void TableNamesTakeThePrefix()
        {
            // A null prefix gives the bare table name, and "x_" is put in front.
            Assert.Equal("OBRODEXPrice", new AccessDbTableNames(null).Find(AccessDbTableNames.Table.OBRODEXPrice));
            Assert.Equal("x_OBRODEXProductFee", new AccessDbTableNames("x_").Find(AccessDbTableNames.Table.OBRODEXProductFee));
            Assert.Equal("x_OBRODEXOrderHead", new AccessDbTableNames("x_").Find(AccessDbTableNames.Table.OBRODEXOrderHead));
            // An undefined table value returns its number as text with an empty prefix, but throws
            // NotSupportedException when a prefix is set.
            Assert.Equal("99", new AccessDbTableNames("").Find((AccessDbTableNames.Table)99));
            Assert.Throws<NotSupportedException>(() => new AccessDbTableNames("x_").Find((AccessDbTableNames.Table)99));
        }
    }
}
