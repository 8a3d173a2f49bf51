using System.Data;

namespace BrataNo.ObrodexWeb
{
    /// <summary>
    /// Typed request of SetProductFee: the ProductFee table, whose columns are the ones the service
    /// selects from its queue.
    /// </summary>
    public class ProductFeeRequest : DataSet
    {
        public ProductFeeRequest()
        {
            DataSetName = "ProductFeeRequest";
            ProductFee = Tables.Add("ProductFee");
        }

        public DataTable ProductFee { get; private set; }
    }
}
