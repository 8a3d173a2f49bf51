/*
 * Holds the answer of SetProductMedia in a typed ActionResult table whose rows expose Success,
 * Url, ProductNumber, LanguageId and Message. When the proxy deserializes the answer,
 * ReadXmlSerializable reads the raw XML with its own schema and merges the rows in.
 */
using System;
using System.Data;
using System.Xml;

namespace BrataNo.ObrodexWeb
{
    /// <summary>
    /// Typed answer of SetProductMedia: one ActionResult row for each media row sent.
    /// </summary>
    public class ProductMediaResponse : DataSet
    {
        public ProductMediaResponse()
        {
            DataSetName = "ProductMediaResponse";
            ActionResult = new ActionResultDataTable();
            // The table is added here so the merge below finds a table named ActionResult to fill.
            // Merge matches tables by name, so a table with any other name in the answer is
            // dropped.
            Tables.Add(ActionResult);
        }

        public ActionResultDataTable ActionResult { get; private set; }

        /// <summary>
        /// The answer arrives with its own schema; its rows are merged into the typed table.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            var ds = new DataSet();
            ds.ReadXml(reader);
            // No primary key is set, so merging appends every row of the answer in order. With the
            // stub that is one row per media row sent, repeating the Url, ProductNumber and
            // LanguageId that were sent.
            Merge(ds, false, MissingSchemaAction.Ignore);
        }

        public class ActionResultDataTable : DataTable
        {
            public ActionResultDataTable()
                : base("ActionResult")
            {
                Columns.Add("Success", typeof(bool));
                Columns.Add("Url", typeof(string));
                Columns.Add("ProductNumber", typeof(string));
                Columns.Add("LanguageId", typeof(int));
                Columns.Add("Message", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(ActionResultRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ActionResultRow(builder);
            }
        }

        public class ActionResultRow : DataRow
        {
            internal ActionResultRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Success and LanguageId throw when the column holds DBNull. Url, ProductNumber and
            /// Message return null in that case instead.
            /// </summary>
            public bool Success { get { return (bool)this["Success"]; } }

            public string Url { get { return this["Url"] as string; } }

            public string ProductNumber { get { return this["ProductNumber"] as string; } }

            public int LanguageId { get { return (int)this["LanguageId"]; } }

            public string Message { get { return this["Message"] as string; } }
        }
    }
}
