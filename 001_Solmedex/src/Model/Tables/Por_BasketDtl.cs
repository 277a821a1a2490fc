/*
 * A basket line held in plain properties.
 */
namespace Solmedex.Model.Tables
{
    public class Por_BasketDtl
    {
        public long BasketDtl_ID { get; set; }
        public long BasketDtl_Basket_Ref { get; set; }
        /// <summary>
        /// BasketDtl_TableName is a free string that sits beside BasketDtl_ItemID, so one line type
        /// can point at items of different kinds; nothing here checks the name.
        /// </summary>
        public string BasketDtl_TableName { get; set; }
        public long BasketDtl_ItemID { get; set; }
        public long? BasketDtl_Term_Ref { get; set; }
        public long? BasketDtl_Department_Ref { get; set; }
        public long? BasketDtl_Branch_Ref { get; set; }
        /// <summary>
        /// Both salary values are decimal, so money amounts avoid binary floating-point rounding.
        /// </summary>
        public decimal BasketDtl_Salary { get; set; }
        public decimal BasketDtl_SessionSalary { get; set; }
        public int BasketDtl_SessionCount { get; set; }
        public bool BasketDtl_Ok { get; set; }
    }
}
