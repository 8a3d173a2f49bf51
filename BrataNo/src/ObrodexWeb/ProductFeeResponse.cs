/*
 * Gives the DataSet answer of SetProductFee a typed ActionResult table whose rows expose Success,
 * Id, LanguageId and Message as properties. Deserialization reads the answer into a plain DataSet
 * and merges it into that table.
 */
using System;
using System.Data;
using System.Xml;

namespace BrataNo.ObrodexWeb
{
    /// <summary>
    /// Typed answer of SetProductFee: one ActionResult row for each fee row sent.
    /// </summary>
    public class ProductFeeResponse : DataSet
    {
        public ProductFeeResponse()
        {
            DataSetName = "ProductFeeResponse";
            // Built here so ActionResult is never null and already has its columns before any
            // merge adds rows.
            ActionResult = new ActionResultDataTable();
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
            // Ignore drops the columns and tables that the typed schema lacks. The table has no
            // primary key, so each incoming row is appended rather than matched to an existing
            // one.
            Merge(ds, false, MissingSchemaAction.Ignore);
        }

        public class ActionResultDataTable : DataTable
        {
            public ActionResultDataTable()
                : base("ActionResult")
            {
                Columns.Add("Success", typeof(bool));
                Columns.Add("Id", typeof(int));
                Columns.Add("LanguageId", typeof(int));
                Columns.Add("Message", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(ActionResultRow);
            }

            /// <summary>
            /// Every row the table creates, merged ones included, comes from here, so each row can
            /// be cast to ActionResultRow.
            /// </summary>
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
            /// Success, Id and LanguageId throw on a DBNull value, whereas Message returns null.
            /// </summary>
            public bool Success { get { return (bool)this["Success"]; } }

            public int Id { get { return (int)this["Id"]; } }

            public int LanguageId { get { return (int)this["LanguageId"]; } }

            public string Message { get { return this["Message"] as string; } }
        }
    }
}
