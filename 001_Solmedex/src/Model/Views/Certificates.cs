/*
 * Holds one record as plain settable values with no logic. It has durations and a score as
 * numbers, a nullable birth date, and customer, course and exam names as strings.
 */
using System;

namespace Solmedex.Model.Views
{
	public class Certificates
	{
		public int Course_Duration { get; set; }
		public int Class_Duration { get; set; }
		/// <summary>
		/// ClassSessionHeldHours is the only nullable int here, so it can be null, whereas
		/// Course_Duration and Class_Duration default to 0 when unset.
		/// </summary>
		public int? ClassSessionHeldHours { get; set; }
		public DateTime? Customer_BirthDay { get; set; }
		public double Final_Score { get; set; }

		public string Customer_FName { get; set; }
		public string Customer_LName { get; set; }
		public string Customer_LFName { get; set; }
		public string Customer_LLName { get; set; }
		public string Customer_NCode { get; set; }
		public string Customer_Father { get; set; }
		public string Course_LName { get; set; }
		public string Exam_Name { get; set; }
		public string Exam_LName { get; set; }
		public string FreeExam_Name { get; set; }
		public string Customer_Shsh { get; set; }
		public string Customer_Picture { get; set; }
		public string Customer_ExportFrom { get; set; }
		public string Customer_BirthLocation { get; set; }
		public string CustomerBranchRel_Code { get; set; }
		public string Course_Name { get; set; }
	}
}
