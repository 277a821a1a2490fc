/*
 * Plain record with no behaviour that combines registration values with ClassPollRel_ and Poll_
 * values and with class, course, course group, class type, teacher, term and department values.
 * Nothing links the fields in code. Registration_Class_Ref and Class_ID, or ClassPollRel_Poll_Ref
 * and the Poll_ fields, only agree if whoever fills the object makes them agree.
 */
using System;

namespace Solmedex.Model.Views
{
    public class ClassPoll
    {
		//---------------------Registration---------------------------------

		public DateTime Registration_RegDate { get; set; }

		/// <summary>
		/// Registration_CancelDate is nullable while Registration_RegDate is not.
		/// Registration_Canceled is a separate bool, and no code keeps it in step with this date.
		/// </summary>
		public DateTime? Registration_CancelDate { get; set; }

		public int Registration_SessionCount { get; set; }

		/// <summary>
		/// Registration_Tax and Registration_ForceTax are ints, while the salary and wage fields
		/// below are decimals.
		/// </summary>
		public int Registration_Tax { get; set; }

		public int Registration_ForceTax { get; set; }

		public decimal Registration_Salary { get; set; }

		public decimal Registration_SessionSalary { get; set; }

		public decimal Registration_CancelWage { get; set; }

		public decimal Registration_OrgSalary { get; set; }

		public DateTime? Class_BeginDate { get; set; }

		public DateTime? Class_MidTermDate { get; set; }

		public DateTime? Class_EndDate { get; set; }

		public DateTime? Class_ExamDate { get; set; }

		/// <summary>
		/// Registration_Score and Registration_Unit are doubles, so they can hold fractional
		/// values.
		/// </summary>
		public double Registration_Score { get; set; }

		public double Registration_Unit { get; set; }

		public bool Registration_Canceled { get; set; }

		public bool Registration_Suspended { get; set; }

		public bool Registration_IsCompany { get; set; }

		public bool Registration_Ok { get; set; }

		public bool ClassPollRel_Transcript { get; set; }

		public bool ClassPollRel_Registration { get; set; }

		public bool Poll_ForAdvice { get; set; }

		public long Registration_ID { get; set; }

		public long Registration_Class_Ref { get; set; }

		public long Registration_Student_Ref { get; set; }

		/// <summary>
		/// Registration_User_Ref, Registration_Exam_Ref and Registration_ExamScore_Ref are nullable
		/// and may be null. Registration_ID, Registration_Class_Ref and Registration_Student_Ref
		/// default to 0.
		/// </summary>
		public long? Registration_User_Ref { get; set; }

		public long? Registration_Exam_Ref { get; set; }

		public long ClassPollRel_ID { get; set; }

		public long ClassPollRel_Poll_Ref { get; set; }

		public long Class_Branch_Ref { get; set; }

		public long? Teacher_ID { get; set; }

		public long? Registration_ExamScore_Ref { get; set; }

		public long Class_ID { get; set; }

		public long Class_Term_Ref { get; set; }

		public long Class_Course_Ref { get; set; }

		public long Class_ClassType_Ref { get; set; }

		public long CourseGroup_ID { get; set; }

		public string Registration_CancelDesc { get; set; }

		public string Registration_Description { get; set; }

		public string ClassType_Name { get; set; }

		public string CourseGroup_Name { get; set; }

		public string Class_Title { get; set; }

		public string Class_Property { get; set; }

		public string Course_Name { get; set; }

		public string Course_LName { get; set; }

		public string Teacher_NCode { get; set; }

		public string Teacher_FName { get; set; }

		public string Teacher_LName { get; set; }

		public string Teacher_LFName { get; set; }

		public string Teacher_LLName { get; set; }

		public string Term_Name { get; set; }

		public string Term_LName { get; set; }

		public string Department_Name { get; set; }

		public string Poll_Title { get; set; }

		public string Poll_Description { get; set; }

		public string Teacher_Code { get; set; }
	}
}
