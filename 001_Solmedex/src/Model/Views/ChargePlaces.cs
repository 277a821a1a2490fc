/*
 * Plain record with no behaviour that carries the ChargePlace_ values together with a charge
 * type's ID, company reference and names. Only settable properties are declared.
 */
namespace Solmedex.Model.Views
{
	public class ChargePlaces
	{

		public long ChargePlace_ID { get; set; }

		public long ChargePlace_Company_Ref { get; set; }

		public long? ChargePlace_Branch_Ref { get; set; }

		public long? ChargePlace_ChargeType_Ref { get; set; }

		public long? ChargePlace_Parent_Ref { get; set; }

		public int ChargePlace_Code { get; set; }

		public string ChargePlace_Name { get; set; }

		public bool ChargePlace_Locked { get; set; }

		/// <summary>
		/// ChargePlace_Coll through ChargePlace_Joz5 are seven non-nullable longs that read as 0
		/// when unset. ChargePlace_IsTafsily follows them.
		/// </summary>
		public long ChargePlace_Coll { get; set; }

		public long ChargePlace_Moin { get; set; }

		public long ChargePlace_Joz1 { get; set; }

		public long ChargePlace_Joz2 { get; set; }

		public long ChargePlace_Joz3 { get; set; }

		public long ChargePlace_Joz4 { get; set; }

		public long ChargePlace_Joz5 { get; set; }

		public bool ChargePlace_IsTafsily { get; set; }

		/// <summary>
		/// The ChargePlace_Mutual_ fields repeat the same seven longs and the flag. Keep the two
		/// sets the same shape when changing either one.
		/// </summary>
		public long ChargePlace_Mutual_Coll { get; set; }

		public long ChargePlace_Mutual_Moin { get; set; }

		public long ChargePlace_Mutual_Joz1 { get; set; }

		public long ChargePlace_Mutual_Joz2 { get; set; }

		public long ChargePlace_Mutual_Joz3 { get; set; }

		public long ChargePlace_Mutual_Joz4 { get; set; }

		public long ChargePlace_Mutual_Joz5 { get; set; }

		public bool ChargePlace_Mutual_IsTafsily { get; set; }

		public bool ChargePlace_IsDepartment { get; set; }

		public bool ChargePlace_Archive { get; set; }

		/// <summary>
		/// ChargeType_ID is a plain long while ChargePlace_ChargeType_Ref is nullable. A record
		/// with no charge type reference therefore still shows ChargeType_ID as 0.
		/// </summary>
		public long ChargeType_ID { get; set; }

		public long ChargeType_Company_Ref { get; set; }

		public string ChargeType_Name { get; set; }

		public string ChargeType_LName { get; set; }


	}
}
