/*
 * Line item of a document with a stuff reference, count, unit price, discount, added tax and final
 * price, plus the stuff name and code for display. The storage, parent line and order line refs
 * are nullable, and isNew is kept out of JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Solmedex.Model.Views
{
    public class DocumentDetails
    {
        public long DocumentDtl_ID { get; set; }
        public long DocumentDtl_Document_Ref { get; set; }
        public long? DocumentDtl_Storage_Ref { get; set; }
        public long? DocumentDtl_DocumentDtl_Ref { get; set; }
        public long? DocumentDtl_OrderDtl_Ref { get; set; }
        public long DocumentDtl_Stuff_Ref { get; set; }
        public int DocumentDtl_Count { get; set; }
        public decimal DocumentDtl_UnitPrice { get; set; }
        public decimal DocumentDtl_Discount { get; set; }
        public string DocumentDtl_Description { get; set; }
        public int DocumentDtl_AddedTax { get; set; }
        /// <summary>
        /// The final price is stored as given. It is not computed here from count, unit price and
        /// discount.
        /// </summary>
        public decimal DocumentDtl_FinalPrice { get; set; }
        public int DocumentDtl_Return { get; set; }

        //From Stuff
        public string Stuff_Name { get; set; }
        public string Stuff_Code { get; set; }

        //Dummies
        [JsonIgnore]
        public bool isNew { get; set; }
    }
}
