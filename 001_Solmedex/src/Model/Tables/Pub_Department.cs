/*
 * A department of a company, with an optional branch, a name, an int account code, and archive and
 * portal flags; a nullable UserDepartmentRel_ID is carried alongside.
 */
namespace Solmedex.Model.Tables
{
	public class Pub_Department
	{
		public long Department_ID { get; set; }
		public long Department_Company_Ref { get; set; }
		public long? Department_Branch_Ref { get; set; }
		public string Department_Name { get; set; }
		public int Department_AccCode  { get; set; }
		public bool Department_Archive  { get; set; }
		public bool Department_ShowPortal  { get; set; }
		public long? UserDepartmentRel_ID { get; set; }
	}
}
