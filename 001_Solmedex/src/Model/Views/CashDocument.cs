/*
 * A flat property bag with no logic that gathers, in one object, Cash_ values and one set of
 * CashDtl_ values. It also holds display names for the term, department, payment type, account,
 * bank, workbook, charge place, customer, user and branch. Nothing in code ties these fields
 * together, so any agreement between, for example, CashDtl_Cash_Ref and Cash_ID depends entirely
 * on whoever fills the object.
 */
using System;

namespace Solmedex.Model.Views
{
	public class CashDocument
	{
		public long Cash_ID { get; set; }
		public long Cash_Branch_Ref { get; set; }
		public long Cash_Year_Ref { get; set; }
		public long? Cash_Department_Ref { get; set; }
		public long? Cash_Term_Ref { get; set; }
		public long? Cash_User_Ref { get; set; }
		public long? Cash_Customer_Ref { get; set; }
		public long Cash_Account_Ref { get; set; }
		public long Cash_PaymentType_Ref { get; set; }
		public long? Cash_ChargePlace_Ref { get; set; }
		public long? Cash_Cash_Ref { get; set; }
		public long? Cash_OnlinePayment_Ref { get; set; }
		public long Cash_Number { get; set; }
		public string Cash_DocNumber { get; set; }
		public DateTime Cash_RegDate { get; set; }
		public DateTime Cash_Date { get; set; }
		/// <summary>
		/// Cash_ChequeDate is the only nullable DateTime in this class. Cash_RegDate, Cash_Date and
		/// CashDtl_Date fall back to DateTime.MinValue when they are not assigned.
		/// </summary>
		public DateTime? Cash_ChequeDate { get; set; }
		public decimal Cash_Price { get; set; }
		public byte Cash_Kind { get; set; }
		public byte Cash_Type { get; set; }
		public bool Cash_Cancel { get; set; }
		public bool Cash_Archive { get; set; }
		public string Cash_BankName { get; set; }
		public string Cash_BranchName { get; set; }
		public string Cash_PayTo { get; set; }
		public string Cash_For { get; set; }
		public string Cash_Description { get; set; }
		public string Cash_Barat { get; set; }
		public string Cash_ChequeNumber { get; set; }
		public string Cash_RefferenceNumber { get; set; }
		public string Cash_Picture { get; set; }
		public int Cash_Wage { get; set; }
		public long Cash_Coll { get; set; }
		/// <summary>
		/// Cash_Coll, Cash_Moin and Cash_Joz1 to Cash_Joz5 are seven non-nullable longs, so an
		/// unset level reads as 0 rather than null.
		/// </summary>
		public long Cash_Moin { get; set; }
		public long Cash_Joz1 { get; set; }
		public long Cash_Joz2 { get; set; }
		public long Cash_Joz3 { get; set; }
		public long Cash_Joz4 { get; set; }
		public long Cash_Joz5 { get; set; }
		/// <summary>
		/// The Cash_PayTo_ fields repeat the same seven names and types. Keep both sets the same
		/// shape when adding or removing a level.
		/// </summary>
		public long Cash_PayTo_Coll { get; set; }
		public long Cash_PayTo_Moin { get; set; }
		public long Cash_PayTo_Joz1 { get; set; }
		public long Cash_PayTo_Joz2 { get; set; }
		public long Cash_PayTo_Joz3 { get; set; }
		public long Cash_PayTo_Joz4 { get; set; }
		public long Cash_PayTo_Joz5 { get; set; }
		public bool Cash_Confirmed { get; set; }
		/// <summary>
		/// From here to CashDtl_Transfer_ChargePlace_Ref, the fields match CashDetails one for one
		/// in name and type. Code copying between the two classes can therefore map these by name,
		/// while CashDtl_Picture and CashDtl_MaxRow exist only in CashDetails.
		/// </summary>
		public long CashDtl_ID { get; set; }
		public long CashDtl_Row { get; set; }
		public long CashDtl_Cash_Ref { get; set; }
		public long? CashDtl_Account_Ref { get; set; }
		public long CashDtl_WorkBook_Ref { get; set; }
		public long? CashDtl_Customer_Ref { get; set; }
		public DateTime CashDtl_Date { get; set; }
		public long? CashDtl_Transfer_Customer_Ref { get; set; }
		public long? CashDtl_Transfer_ChargePlace_Ref { get; set; }
		public string Term_Name { get; set; }
		public string Department_Name { get; set; }
		public string PaymentType_Name { get; set; }
		public byte PaymentType_Type { get; set; }
		public string Account_Name { get; set; }
		public bool Account_IsCash { get; set; }
		public long? Account_Bank_Ref { get; set; }
		public string Bank_Name { get; set; }
		public string WorkBook_Name { get; set; }
		public string ChargePlace_Name { get; set; }
		public string Customer_FName { get; set; }
		public string Customer_LName { get; set; }
		public string User_FName { get; set; }
		public string User_LName { get; set; }
		public string Branch_Name { get; set; }
		public long? UserAccountRel_ID { get; set; }
		public long? UserDepartmentRel_ID { get; set; }
		/// <summary>
		/// Document_Number is an int while Cash_Number is a long. A Cash_Number above 2,147,483,647
		/// therefore cannot be assigned to Document_Number without an explicit cast that loses its
		/// value.
		/// </summary>
		public int Document_Number { get; set; }
	}
}
