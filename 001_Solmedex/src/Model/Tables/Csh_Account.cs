/*
 * Holds one account row as settable properties, with no logic. Beside the company, branch, bank
 * and print references, it carries three parallel sets of seven long values with the same
 * suffixes, Coll, Moein and Joz1 to Joz5. One set has no extra prefix, and the other two are
 * prefixed Pay_ and Ret_. Account_FirstAmount is a decimal, and Account_OpenDate may be null.
 */
using System;

namespace Solmedex.Model.Tables
{
public class Csh_Account

	{
		public long Account_ID {get;set;}
		public long Account_Company_Ref {get;set;}
		public long? Account_Branch_Ref {get;set;}
		public long? Account_Bank_Ref {get;set;}
		public string Account_Name {get;set;}
		public string Account_Number {get;set;}
		public string Account_BranchName {get;set;}
		public string Account_BranchCode {get;set;}
		public decimal Account_FirstAmount {get;set;}
		public DateTime? Account_OpenDate {get;set;}
		public string Account_Description {get;set;}
		public bool Account_IsCash {get;set;}
		public long? Account_Print_ref {get;set;}
		public long Account_Coll {get;set;}
		public long Account_Moein {get;set;}
		public long Account_Joz1 {get;set;}
		public long Account_Joz2 {get;set;}
		public long Account_Joz3 {get;set;}
		public long Account_Joz4 {get;set;}
		public long Account_Joz5 {get;set;}
		public long Account_Pay_Coll {get;set;}
		public long Account_Pay_Moein {get;set;}
		public long Account_Pay_Joz1 {get;set;}
		public long Account_Pay_Joz2 {get;set;}
		public long Account_Pay_Joz3 {get;set;}
		public long Account_Pay_Joz4 {get;set;}
		public long Account_Pay_Joz5 {get;set;}
		public long Account_Ret_Coll {get;set;}
		public long Account_Ret_Moein {get;set;}
		public long Account_Ret_Joz1 {get;set;}
		public long Account_Ret_Joz2 {get;set;}
		public long Account_Ret_Joz3 {get;set;}
		public long Account_Ret_Joz4 {get;set;}
		public long Account_Ret_Joz5 {get;set;}
		public bool Account_Archive {get;set;}
		/// <summary>
		/// UserAccountRel_ID is nullable and uses a different prefix from the Account_ columns
		/// above it.
		/// </summary>
		public long? UserAccountRel_ID {get;set;}
	}
}
