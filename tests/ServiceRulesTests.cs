/*
 * Checks the service's rules one at a time, using ServiceHarness to set private fields and call
 * private methods directly. It also writes edited configs, starts the service and reads back the
 * values it derived. The value formatters are driven without a config: money, dates, ints,
 * numbers, bits and strings. Config parsing covers the maxItemsPerJob clamp, defaults for missing
 * table and field nodes, and delimiters for a non-Microsoft database. The BrataNo status file, log
 * rollover and ODBC installer call are exercised directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Obrodex.Tests
{
    public class ServiceRulesTests
    {
        [Fact]
        public void ValuesAreFormattedForSql()
        {
            using (var service = new ServiceHarness())
            {
                // With a point delimiter both groupings give the same bare number. "1.234,50" and
                // "1,234.50" each become "1234.50", so the grouping mark is dropped whichever side
                // it is on.
                service.SetField("decimalDelimiter", ".");
                Assert.Equal("1234.50", service.Call("ValMoney", "1.234,50"));
                Assert.Equal("1234.50", service.Call("ValMoney", "1,234.50"));
                // With a comma delimiter the value comes back with the comma and wrapped in single
                // quotes, so it goes into SQL as a string literal.
                service.SetField("decimalDelimiter", ",");
                Assert.Equal("'1234,50'", service.Call("ValMoney", "1,234.50"));
                // Text that is not a number throws, unlike ValInt further down.
                Assert.Throws<FormatException>(() => service.Call("ValMoney", "12 EUR"));

                // The mm and mi tokens give month and minutes. A DateTime argument comes back
                // bare, while the same moment passed as a string is parsed and quoted. An
                // unparsable string gives the SQL keyword NULL.
                service.SetField("dateTimeFormat", "dd-mm-yyyy hh:mi:ss");
                var date = new DateTime(2024, 3, 5, 9, 7, 3);
                Assert.Equal("05-03-2024 09:07:03", service.Call("ValDate", date));
                Assert.Equal("'05-03-2024 09:07:03'", service.Call("ValDate", "2024-03-05T09:07:03"));
                Assert.Equal("NULL", service.Call("ValDate", "not a date"));

                // ValInt turns an unparsable value into "0", while ValNumber throws on the same
                // kind of input.
                Assert.Equal("12", service.Call("ValInt", "12"));
                Assert.Equal("0", service.Call("ValInt", "12a"));
                Assert.Equal("7", service.Call("ValNumber", 7));
                Assert.Throws<FormatException>(() => service.Call("ValNumber", "7a"));
                CultureInfo culture = CultureInfo.CurrentCulture;
                // The current culture is restored in finally, so a failed assertion cannot leave
                // de-DE set for later tests; the result keeps a point despite the comma culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    // Here in the test's own domain, whose culture this sets; the service's keeps its own.
                    Assert.Equal("1.5", new ServiceHost().Call("ValNumber", new object[] { 1.5m }));
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // ValBit returns an int rather than a string, and only "True" gives 1; "yes"
                // counts as false.
                Assert.Equal(1, service.Call("ValBit", "True"));
                Assert.Equal(0, service.Call("ValBit", "yes"));
                // A single quote is doubled, so the value can sit inside a quoted SQL literal.
                Assert.Equal("O''Neill", service.Call("ValString", "O'Neill"));
            }
        }

        [Fact]
        public void MaxItemsPerJobIsClampedAndAnUnparsableValueGivesZero()
        {
            // Each case writes its own config and starts a fresh service. 8000 is capped at 5000,
            // -3 is raised to 0, text gives 0, and a removed node gives the default 250.
            // DatabaseSettings in TelraLiaTests reads 0 and text as 1, so the service and the
            // library do not share one rule here.
            foreach (var (value, expected) in new[] { ("8000", 5000), ("-3", 0), ("abc", 0), (null, 250) })
            {
                ServiceHarness.WriteConfig(doc =>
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
                });
                using (var service = new ServiceHarness())
                {
                    service.Start();
                    Assert.Equal(expected, service.Get<int>("maxItemsPerJob"));
                }
            }
        }

        [Fact]
        public void SwitchesKeepTheirDefaultsWhereTheConfigHasNoNode()
        {
            // Removes the whole Product and VariantRelation table nodes and the Customer Name
            // field, and sets Email's checked attribute to "yes".
            ServiceHarness.WriteConfig(doc =>
            {
                foreach (string table in new[] { "OBRODEXProduct", "OBRODEXVariantRelation" })
                {
                    var node = doc.SelectSingleNode("//table[@name='" + table + "']");
                    node.ParentNode.RemoveChild(node);
                }
                var field = doc.SelectSingleNode("//table[@name='OBRODEXCustomer']/field[@name='Name']");
                field.ParentNode.RemoveChild(field);
                ServiceHarness.Set(doc, "//table[@name='OBRODEXCustomer']/field[@name='Email']/@checked", "yes");
            });
            using (var service = new ServiceHarness())
            {
                service.Start();
                // A missing table node leaves updateProduct and its field switches on, but
                // updateVariantRelation off, so defaults differ per switch. A missing field counts
                // as on, while "yes" reads as off.
                Assert.True(service.Get<bool>("updateProduct"));
                Assert.True(service.Get<bool>("updateProduct_VendorNumber"));
                Assert.False(service.Get<bool>("updateVariantRelation"));
                Assert.True(service.Get<bool>("updateCustomer_Name"));
                Assert.False(service.Get<bool>("updateCustomer_Email"));
            }
        }

        [Fact]
        public void NoneMsDbDelimitersApplyOnlyWhenEnabled()
        {
            // Both passes set the same custom delimiter and select word; only the enabled flag
            // decides whether they replace the bracket and TOP defaults.
            foreach (bool enabled in new[] { false, true })
            {
                ServiceHarness.WriteConfig(doc =>
                {
                    ServiceHarness.Set(doc, "//noneMSDBMS/enabled", enabled.ToString().ToLower());
                    ServiceHarness.Set(doc, "//noneMSDBMS/delimiterIdentifierStart", "`");
                    ServiceHarness.Set(doc, "//noneMSDBMS/selectIdentifier", "FIRST");
                });
                using (var service = new ServiceHarness())
                {
                    service.Start();
                    Assert.Equal(enabled ? "`" : "[", service.Get<string>("delimiterIdentifierStart"));
                    Assert.Equal(enabled ? "FIRST" : "TOP", service.Get<string>("selectIdentifier"));
                }
            }
        }

        [Fact]
        public void ConnectionStringTakesTheLoginFromTheSqlServerStringOnlyWhenEnabled()
        {
            using (var service = new ServiceHarness())
            {
                // A bare DSN name becomes a DSN connection string. Uid and Pwd stay empty until
                // mssqlEnabled is set, after which User Id and Password are copied from the SQL
                // Server string.
                service.SetField("connString", "OBRODEX01");
                service.SetField("mssqlConnString", "Data Source=erp;User Id=sa;Password=pw;");
                Assert.Equal("DSN=OBRODEX01;Uid=;Pwd=;", service.Call("GetConnectionString"));
                service.SetField("mssqlEnabled", true);
                Assert.Equal("DSN=OBRODEX01;Uid=sa;Pwd=pw;", service.Call("GetConnectionString"));
            }
        }

        [Fact]
        public void StatusFileFallsBackToDefaultsAndSaves()
        {
            string folder = Path.Combine(Path.GetTempPath(), "obrodex-status-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "obrodex.status");
            // A missing file is created at once, and CurrentAction starts as "Nothing".
            var status = new BrataNo.ServiceStatus(folder);
            Assert.Equal("Nothing", status.CurrentAction);
            Assert.True(File.Exists(file));

            // "yes" is not read as true and "x" gives 0, while the readable currentaction is kept.
            File.WriteAllText(file, "<Status><timerenabled>yes</timerenabled><timerinterval>x</timerinterval><currentaction>Run</currentaction></Status>");
            status = new BrataNo.ServiceStatus(folder);
            Assert.False(status.TimerEnabled);
            Assert.Equal(0, status.TimerInterval);
            // SaveFile writes the edited action, and a fresh instance reads it back.
            status.CurrentAction = "Saved";
            status.SaveFile();
            Assert.Equal("Saved", new BrataNo.ServiceStatus(folder).CurrentAction);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LogFileStartsAgainPastItsSizeCap()
        {
            string file = Path.Combine(Path.GetTempPath(), "obrodex-" + Guid.NewGuid().ToString("N") + ".log");
            BrataNo.Logger.Initialize(new BrataNo.LogSettings(file) { MaxFileSize = 200 });
            for (int i = 0; i < 10; i++)
            {
                BrataNo.Logger.WriteToFile("line " + i + " ".PadRight(40, '.'));
            }
            string[] lines = File.ReadAllLines(file);
            Assert.InRange(new FileInfo(file).Length, 1, 200 + lines[0].Length + 2);
            Assert.DoesNotContain(lines, l => l.Contains("line 0 "));
            Assert.Contains("line 9 ", lines.Last());
            File.Delete(file);
        }

        [Fact]
        public void OdbcInstallerCallsReachUnixOdbc()
        {
            // Without the ODBCCP32.dll map this throws DllNotFoundException; unixODBC refuses the
            // Access driver that it does not have.
            Assert.False(BrataNo.ODBCHelper.AddSystemDSN("OBRODEXTEST", "/nowhere/DWIDB.mdb"));
        }
    }
}
