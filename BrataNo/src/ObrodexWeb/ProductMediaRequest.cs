using System.Data;

namespace BrataNo.ObrodexWeb
{
    /// <summary>
    /// Typed request of SetProductMedia: the ProductMedia table, whose columns are the ones the
    /// service selects from its queue.
    /// </summary>
    public class ProductMediaRequest : DataSet
    {
        public ProductMediaRequest()
        {
            DataSetName = "ProductMediaRequest";
            ProductMedia = Tables.Add("ProductMedia");
        }

        public DataTable ProductMedia { get; private set; }
    }
}
