/*
 * Runs the service end to end against a SQL queue database and a test shop, through
 * ServiceHarness. Each test writes a config, resets the data, fills queue tables with SQL, then
 * starts the service and runs one or more exchanges. Afterwards it checks which queue rows are
 * gone, what ServiceHarness.Shop() received and what came back from the shop. The tests cover
 * start and stop side effects, a full exchange across every queue, the rules for keeping rejected
 * rows, config-driven table and field choice, and the rollback of a half-written order.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Obrodex.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void StartWritesTheStatusAndStopRemovesIt()
        {
            ServiceHarness.WriteConfig();
            string status = Path.Combine(ServiceHarness.Folder, "obrodex.status");
            // Old event files are removed first, so the events read at the end come only from this
            // run.
            if (Directory.Exists(ServiceHarness.EventLogFolder))
            {
                Directory.Delete(ServiceHarness.EventLogFolder, true);
            }
            using (var service = new ServiceHarness())
            {
                // The empty string array is wrapped in an object array, so it reaches OnStart as
                // its single argument instead of being spread as the argument list.
                service.Call("OnStart", new object[] { new string[0] });
                Assert.True(File.Exists(status));
                Assert.Equal("OBRODEX01", service.Get<string>("connString"));
                Assert.Equal(250, service.Get<int>("maxItemsPerJob"));
                // The licence stand-in refuses, so the timer's first run waits a minute to retry.
                System.Threading.Thread.Sleep(2500);
                // 60000 ms is the one-minute retry interval.
                Assert.Equal(60000, service.TimerInterval);
                Assert.Contains("<currentaction>Service is idle</currentaction>", File.ReadAllText(status));
            }
            // Read after Dispose has stopped the service, which is when the status file is removed
            // and the stop line is logged.
            string events = string.Join("\n", Directory.GetFiles(Path.Combine(ServiceHarness.EventLogFolder, "OBRODEXLog")).Select(File.ReadAllText));
            Assert.Contains("Service is started. Loading config information.", events);
            Assert.Contains("Config information is loaded.", events);
            Assert.Contains("Unable to validate license key.", events);
            Assert.False(File.Exists(status));
            Assert.EndsWith("OBRODEX01: Service is stopped.", ServiceHarness.Log.Trim());
        }

        [Fact]
        public void ExchangeSendsEveryQueueAndFetchesOrders()
        {
            ServiceHarness.WriteConfig();
            ServiceHarness.ResetData();
            // One queue row per table, so a single exchange can be checked against every queue at
            // once.
            string[] inserts =
            {
                "INSERT INTO OBRODEXProductGroup (JobAction, ProductCategoryNumber, ProductCatName, Hidden, LanguageID) VALUES ('INSERT', 'G1', 'Mugs', 0, 1)",
                "INSERT INTO OBRODEXProduct (JobAction, ProductNumber, LanguageID, CurrencyID, Amount, UnitPrice, Avance, ProductName, Hidden) VALUES ('INSERT', 'P-1', 1, 'EUR', 1, 12.5, 0, 'Blue mug', 0)",
                "INSERT INTO OBRODEXStock (ProductNumber, StockCount) VALUES ('P-1', 7)",
                "INSERT INTO OBRODEXProductMedia (JobAction, Url, ProductNumber, SortOrder, LanguageId) VALUES ('INSERT', 'http://img/1.png', 'P-1', 1, 1)",
                "INSERT INTO OBRODEXProductFee (JobAction, Id, LanguageId, FeeName, Amount, IsPercent, AddVat) VALUES ('INSERT', 5, 1, 'Deposit', 0.5, 0, 1)",
                "INSERT INTO DWIB2BGroup (JobAction, B2BGroupID, B2BGroupName) VALUES ('INSERT', 3, 'Dealers')",
                "INSERT INTO OBRODEXPrice (JobAction, ProductNumber, CurrencyID, B2BGroupNumber, Amount, UnitPrice) VALUES ('INSERT', 'P-1', 'EUR', '3', 10, 11.25)",
                "INSERT INTO OBRODEXCustomerGroup (JobAction, GroupNumber, GroupName, IsDefault, LanguageID) VALUES ('INSERT', 'CG1', 'Retail', 1, 1)",
                "INSERT INTO OBRODEXCustomer (JobAction, Number, Name, CountryID, IsB2BCustomer) VALUES ('INSERT', 'C-1', 'Ann', 2, 0)",
                "INSERT INTO OBRODEXProductVariantGroup (JobAction, GroupName, FreeTextVariant, LanguageID) VALUES ('INSERT', 'Size', 0, 1)",
                "INSERT INTO OBRODEXProductVariant (JobAction, GroupName, VariantName, LanguageID, SortOrder) VALUES ('INSERT', 'Size', 'Large', 1, 1)",
                "INSERT INTO OBRODEXProductGroupRelation (JobAction, ProductNumber, CategoryNumber) VALUES ('INSERT', 'P-1', 'G1')",
                "INSERT INTO OBRODEXProductVariantGroupRelation (JobAction, GroupName, LanguageID, ProductNumber) VALUES ('INSERT', 'Size', 1, 'P-1')",
                "INSERT INTO OBRODEXVariantRelation (JobAction, GroupName, VariantName, LanguageID, ProductNumber, SimpleVariant) VALUES ('INSERT', 'Size', 'Large', 1, 'P-1', 0)",
                "INSERT INTO OBRODEXProductRelated (JobAction, ProductNumber, RelatedProductNumber, SortOrder) VALUES ('INSERT', 'P-1', 'P-2', 1)",
                "INSERT INTO OBRODEXProductSegments (JobAction, ProductNumber, ProductSegmentNumber) VALUES ('INSERT', 'P-1', 'S1')",
                "INSERT INTO OBRODEXProductGroupSegments (JobAction, ProductCategoryNumber, SegmentNumber) VALUES ('INSERT', 'G1', 'S1')",
                "INSERT INTO OBRODEXOrderUpdate (OrderID, OrderStateID) VALUES (1001, 4)"
            };
            foreach (string insert in inserts)
            {
                ServiceHarness.Sql(insert);
            }
            using (var service = new ServiceHarness())
            {
                service.Start();
                service.Exchange();
                foreach (string insert in inserts)
                {
                    // Every statement is "INSERT INTO table (...)", so the third space-separated
                    // word is the table name.
                    string table = insert.Split(' ')[2];
                    // After one exchange every queue must be empty, including OBRODEXOrderUpdate.
                    Assert.True(ServiceHarness.Rows("SELECT * FROM " + table).Rows.Count == 0, table + " still holds its row");
                }
                var shop = ServiceHarness.Shop();
                Assert.Equal("Blue mug", shop.Tables["OBRODEXProduct"].Rows[0]["ProductName"]);
                Assert.Equal("Deposit", shop.Tables["ProductFee"].Rows[0]["FeeName"]);
                // The order state 4 queued in OBRODEXOrderUpdate reached the shop's order, and the
                // fetched order is marked Received.
                Assert.Equal(4, shop.Tables["OBRODEXOrder"].Rows[0]["OrderStateID"]);
                Assert.True((bool)shop.Tables["OBRODEXOrder"].Rows[0]["Received"]);
                // Languages, currencies, countries and units are copied from the shop, two rows
                // each.
                Assert.Equal(2, ServiceHarness.Rows("SELECT * FROM OBRODEXLanguage").Rows.Count);
                Assert.Equal(2, ServiceHarness.Rows("SELECT * FROM OBRODEXCurrency").Rows.Count);
                Assert.Equal(2, ServiceHarness.Rows("SELECT * FROM OBRODEXCountry").Rows.Count);
                Assert.Equal(2, ServiceHarness.Rows("SELECT * FROM OBRODEXUnit").Rows.Count);
                // The customer name with an apostrophe proves the quote escaping survives the
                // insert into the order head.
                Assert.Equal("Ann O'Neill", ServiceHarness.Rows("SELECT CUSName FROM OBRODEXOrderHead WHERE OrderID = 1001").Rows[0][0]);
                Assert.Equal(2, ServiceHarness.Rows("SELECT * FROM OBRODEXOrderLine WHERE OrderID = 1001").Rows.Count);

                // A second exchange adds no second head, because the order was already marked
                // Received.
                service.Exchange();
                Assert.Single(ServiceHarness.Rows("SELECT * FROM OBRODEXOrderHead").Rows.Cast<object>());
            }
        }
    
        [Fact]
        public void OnlyAcceptedRowsLeaveTheQueueUnlessAutoDeleteIsOn()
        {
            foreach (bool autoDelete in new[] { false, true })
            {
                ServiceHarness.WriteConfig(doc => ServiceHarness.Set(doc, "//update/@autoDeleteNotUpdatedRows", autoDelete.ToString().ToLower()));
                ServiceHarness.ResetData();
                // Each second row lacks its key: the stock row has an empty ProductNumber and the
                // media row an empty Url. The DELETE product row has a key.
                ServiceHarness.Sql("INSERT INTO OBRODEXStock (ProductNumber, StockCount) VALUES ('P-1', 7), ('', 3)");
                ServiceHarness.Sql("INSERT INTO OBRODEXProductMedia (JobAction, Url, ProductNumber, LanguageId) VALUES ('INSERT', 'http://img/1.png', 'P-1', 1), ('INSERT', '', 'P-1', 1)");
                ServiceHarness.Sql("INSERT INTO OBRODEXProduct (JobAction, ProductNumber, LanguageID) VALUES ('DELETE', 'P-5', 1)");
                using (var service = new ServiceHarness())
                {
                    service.Start();
                    service.Exchange();
                }
                // The shop answers MISSING KEY for the rows without their key.
                Assert.Equal(autoDelete ? 0 : 1, ServiceHarness.Rows("SELECT * FROM OBRODEXStock").Rows.Count);
                Assert.Equal(0, ServiceHarness.Rows("SELECT * FROM OBRODEXProduct").Rows.Count);
                // A media row the shop did not accept stays, whatever autoDeleteNotUpdatedRows says.
                Assert.Equal("", ServiceHarness.Rows("SELECT Url FROM OBRODEXProductMedia").Rows.Cast<System.Data.DataRow>().Single()[0]);
            }
        }

        [Fact]
        public void ConfigDecidesWhatIsReadAndSent()
        {
            // Sets a table prefix, a job limit of 2, an unchecked ProductName field and a wholly
            // unchecked Price table.
            ServiceHarness.WriteConfig(doc =>
            {
                ServiceHarness.Set(doc, "//tablePrefix", "x_");
                ServiceHarness.Set(doc, "//maxItemsPerJob", "2");
                ServiceHarness.Set(doc, "//table[@name='OBRODEXProduct']/field[@name='ProductName']/@checked", "false");
                ServiceHarness.Set(doc, "//table[@name='OBRODEXPrice']/@checked", "false");
            });
            ServiceHarness.ResetData();
            // The prefixed tables copy the real tables' structure; dropping them first lets the
            // test run again.
            ServiceHarness.Sql("DROP TABLE IF EXISTS x_OBRODEXProduct, x_OBRODEXPrice");
            ServiceHarness.Sql("CREATE TABLE x_OBRODEXProduct LIKE OBRODEXProduct");
            ServiceHarness.Sql("CREATE TABLE x_OBRODEXPrice LIKE OBRODEXPrice");
            ServiceHarness.Sql("INSERT INTO x_OBRODEXProduct (JobAction, ProductNumber, LanguageID, ProductName) VALUES ('INSERT', 'P-1', 1, 'a'), ('INSERT', 'P-2', 1, 'b'), ('INSERT', 'P-3', 1, 'c')");
            // A row in the unprefixed table, which must be left alone because only x_ tables are
            // read.
            ServiceHarness.Sql("INSERT INTO OBRODEXProduct (JobAction, ProductNumber, LanguageID) VALUES ('INSERT', 'P-9', 1)");
            ServiceHarness.Sql("INSERT INTO x_OBRODEXPrice (JobAction, ProductNumber, CurrencyID, B2BGroupNumber, Amount) VALUES ('INSERT', 'P-1', 'EUR', '', 1)");
            using (var service = new ServiceHarness())
            {
                service.Start();
                service.Exchange();
            }
            var products = ServiceHarness.Shop().Tables["OBRODEXProduct"];
            // The limit of 2 sends two of the three prefixed products and leaves one queued for
            // the next run. The unchecked column never reaches the shop.
            Assert.Equal(2, products.Rows.Count);
            Assert.False(products.Columns.Contains("ProductName"));
            Assert.Equal(1, ServiceHarness.Rows("SELECT * FROM x_OBRODEXProduct").Rows.Count);
            Assert.Equal(1, ServiceHarness.Rows("SELECT * FROM OBRODEXProduct").Rows.Count);
            // An unchecked table is neither read nor cleared, and the shop gets no Price table.
            Assert.Equal(1, ServiceHarness.Rows("SELECT * FROM x_OBRODEXPrice").Rows.Count);
            Assert.Null(ServiceHarness.Shop().Tables["OBRODEXPrice"]);
        }

        [Fact]
        public void AnOrderWhoseLineFailsIsTakenBackAndWrittenWholeNextRun()
        {
            ServiceHarness.WriteConfig();
            ServiceHarness.ResetData();
            // With the line table renamed, writing order lines fails. The finally block renames it
            // back even if the exchange throws, so later tests find the table.
            ServiceHarness.Sql("RENAME TABLE OBRODEXOrderLine TO OBRODEXOrderLineAway");
            try
            {
                using (var service = new ServiceHarness())
                {
                    service.Start();
                    service.Exchange();
                }
            }
            finally
            {
                ServiceHarness.Sql("RENAME TABLE OBRODEXOrderLineAway TO OBRODEXOrderLine");
            }
            // The head already written is taken back, and the shop order stays unreceived, so the
            // order is fetched again.
            Assert.Empty(ServiceHarness.Rows("SELECT * FROM OBRODEXOrderHead").Rows.Cast<object>());
            Assert.False((bool)ServiceHarness.Shop().Tables["OBRODEXOrder"].Rows[0]["Received"]);

            // The next run writes the head once with both lines and then marks the order received.
            using (var service = new ServiceHarness())
            {
                service.Start();
                service.Exchange();
            }
            Assert.Single(ServiceHarness.Rows("SELECT * FROM OBRODEXOrderHead").Rows.Cast<object>());
            Assert.Equal(2, ServiceHarness.Rows("SELECT * FROM OBRODEXOrderLine").Rows.Count);
            Assert.True((bool)ServiceHarness.Shop().Tables["OBRODEXOrder"].Rows[0]["Received"]);
        }
    }
}
