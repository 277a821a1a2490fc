/*
 * Plain mutable record with no behaviour. It holds one object's worth of values with CashDtl_,
 * Cash_, Account_, WorkBook_ and Customer_ prefixes, plus two nullable relation IDs, and nothing
 * in code links or checks them.
 */
using System;

namespace Solmedex.Model.Views
{
	public class CashDetails
	{
		public long CashDtl_ID { get; set; }
		public long CashDtl_Row { get; set; }
		public long CashDtl_Cash_Ref { get; set; }
		public long? CashDtl_Account_Ref { get; set; }
		public long CashDtl_WorkBook_Ref { get; set; }
		public long? CashDtl_Customer_Ref { get; set; }
		public DateTime CashDtl_Date { get; set; }
		public long? CashDtl_Transfer_Customer_Ref { get; set; }
		public long? CashDtl_Transfer_ChargePlace_Ref { get; set; }
		public string CashDtl_Picture { get; set; }
		public bool CashDtl_MaxRow { get; set; }

		/// <summary>
		/// Value-type properties such as Cash_Price and Cash_Cancel read as 0 and false when never
		/// assigned. Unlike the nullable references, they cannot signal that a value is absent.
		/// </summary>
		public long? Cash_Department_Ref { get; set; }
		public decimal Cash_Price { get; set; }
		public byte Cash_Kind { get; set; }
		public byte Cash_Type { get; set; }
		public bool Cash_Cancel { get; set; }
		public bool Cash_Archive { get; set; }

		public string Account_Name { get; set; }
		public string WorkBook_Name { get; set; }
		public string Customer_FName { get; set; }
		public string Customer_LName { get; set; }

		public long? UserAccountRel_ID { get; set; }
		public long? UserDepartmentRel_ID { get; set; }
	}
}
