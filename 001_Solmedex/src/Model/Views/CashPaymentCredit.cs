/*
 * Combines one payment's values with optional Cash_, Credit_, customer, user, course and
 * lookup-name values in a single object. It also derives two display values from Payment_Kind.
 * Payment_Color and Payment_Icon are computed on every read and have no setters, so they track the
 * current Payment_Kind and are never stored on their own. The icon text comes from FontAwesomeIcon
 * constants.
 */
using Solmedex.Helpers;
using System;

namespace Solmedex.Model.Views
{
	public class CashPaymentCredit
	{
		public long Payment_ID { get; set; }
		/// <summary>
		/// Payment_Branch_Ref and Payment_Customer_Ref are required longs, while every other
		/// Payment_ reference below is nullable. Any of those other links may be left null.
		/// </summary>
		public long Payment_Branch_Ref { get; set; }
		public long Payment_Customer_Ref { get; set; }
		public long? Payment_Cash_Ref { get; set; }
		public long? Payment_Registration_Ref { get; set; }
		public long? Payment_WaitingList_Ref { get; set; }
		public long? Payment_CertificateRequest_Ref { get; set; }
		public long? Payment_Document_Ref { get; set; }
		public long? Payment_PersonelPayment_Ref { get; set; }
		public long? Payment_ExamRegistration_Ref { get; set; }
		public long? Payment_PaymentDue_Ref { get; set; }
		public long? Payment_PersonelPremiumDtl_Ref { get; set; }
		public long? Payment_Credit_Ref { get; set; }
		public DateTime Payment_Date { get; set; }
		public decimal Payment_Price { get; set; }
		public byte Payment_Kind { get; set; }
		public bool Payment_IsReturn { get; set; }
		public bool Payment_IsDue { get; set; }

		public string Customer_FName { get; set; }
		public string Customer_LName { get; set; }
		public string Customer_LFName { get; set; }
		public string Customer_LLName { get; set; }
		public string Customer_NCode { get; set; }
		public string Customer_Picture { get; set; }
		/// <summary>
		/// Every Cash_ value here is nullable, unlike the same names in CashDocument, so the object
		/// can hold a payment with no cash values at all. Cash_Confirmed below is the exception.
		/// </summary>
		public long? Cash_ID { get; set; }
		public long? Cash_Branch_Ref { get; set; }
		public long? Cash_Year_Ref { get; set; }
		public long? Cash_Department_Ref { get; set; }
		public long? Cash_Term_Ref { get; set; }
		public long? Cash_User_Ref { get; set; }
		public long? Cash_Customer_Ref { get; set; }
		public long? Cash_Account_Ref { get; set; }
		public long? Cash_PaymentType_Ref { get; set; }
		public long? Cash_ChargePlace_Ref { get; set; }
		public long? Cash_Cash_Ref { get; set; }
		public long? Cash_OnlinePayment_Ref { get; set; }
		public long? Cash_Number { get; set; }
		public string Cash_DocNumber { get; set; }
		public DateTime? Cash_RegDate { get; set; }
		public DateTime? Cash_Date { get; set; }
		public DateTime? Cash_ChequeDate { get; set; }
		public decimal? Cash_Price { get; set; }
		public byte? Cash_Kind { get; set; }
		public byte? Cash_Type { get; set; }
		public bool? Cash_Cancel { get; set; }
		public bool? Cash_Archive { get; set; }
		public string Cash_BankName { get; set; }
		public string Cash_BranchName { get; set; }
		public string Cash_PayTo { get; set; }
		public string Cash_For { get; set; }
		public string Cash_Description { get; set; }
		public string Cash_Barat { get; set; }
		public string Cash_ChequeNumber { get; set; }
		public string Cash_RefferenceNumber { get; set; }
		public string Cash_Picture { get; set; }
		public int? Cash_Wage { get; set; }
		public long? Cash_Coll { get; set; }
		public long? Cash_Moin { get; set; }
		public long? Cash_Joz1 { get; set; }
		public long? Cash_Joz2 { get; set; }
		public long? Cash_Joz3 { get; set; }
		public long? Cash_Joz4 { get; set; }
		public long? Cash_Joz5 { get; set; }
		public long? Cash_PayTo_Coll { get; set; }
		public long? Cash_PayTo_Moin { get; set; }
		public long? Cash_PayTo_Joz1 { get; set; }
		public long? Cash_PayTo_Joz2 { get; set; }
		public long? Cash_PayTo_Joz3 { get; set; }
		public long? Cash_PayTo_Joz4 { get; set; }
		public long? Cash_PayTo_Joz5 { get; set; }
		/// <summary>
		/// Cash_Confirmed is a plain bool, so with no cash values present it still reads as false.
		/// This field alone cannot tell an unconfirmed cash record from a missing one.
		/// </summary>
		public bool Cash_Confirmed { get; set; }
		public long? CashDtl_WorkBook_Ref { get; set; }

		public string PaymentType_Name { get; set; }
		public byte PaymentType_Type { get; set; }
		public string Account_Name { get; set; }
		public string ChargePlace_Name { get; set; }
		public string Term_Name { get; set; }
		public string Term_LName { get; set; }
		public string Department_Name { get; set; }
		public string Branch_Name { get; set; }
		public string Branch_LName { get; set; }
		/// <summary>
		/// The Credit_ values are nullable except Credit_Number, which reads 0 when unset.
		/// </summary>
		public long? Credit_ID { get; set; }
		public long? Credit_Branch_Ref { get; set; }
		public long? Credit_Customer_Ref { get; set; }
		public long? Credit_Cash_Ref { get; set; }
		public long? Credit_Department_Ref { get; set; }
		public long? Credit_Term_Ref { get; set; }
		public long? Credit_User_Ref { get; set; }
		public long? Credit_ChargePlace_Ref { get; set; }
		public long? Credit_Year_Ref { get; set; }
		public DateTime? Credit_Date { get; set; }
		public decimal? Credit_Price { get; set; }
		public long? Credit_Credit_Ref { get; set; }
		public long Credit_Number { get; set; }
		public string Credit_Description { get; set; }
		/// <summary>
		/// User_Fname differs in casing from User_FName in CashDocument. Any mapping that matches
		/// by exact name must use this spelling here.
		/// </summary>
		public string User_Fname { get; set; }
		public string User_LName { get; set; }

		public long? UserAccountRel_ID { get; set; }
		public long? UserDepartmentRel_ID { get; set; }

		public string Course_Name { get; set; }
		public int Document_Number { get; set; }
		/// <summary>
		/// Only a Payment_Kind of exactly 1 gives Green. Any other byte gives Red; for example,
		/// Payment_Kind = 0 or 2 both yield Red.
		/// </summary>
		public string Payment_Color => Payment_Kind == 1 ? "Green" : "Red";
		/// <summary>
		/// Uses the same test as Payment_Color: 1 gives FontAwesomeIcon.ArrowRight and every other
		/// value gives ArrowLeft. The colour and the icon therefore always switch together.
		/// </summary>
		public string Payment_Icon => Payment_Kind == 1 ? FontAwesomeIcon.ArrowRight : FontAwesomeIcon.ArrowLeft;

	}
}
