/*
 * Flat record with no logic that gathers registration counts and money totals alongside class
 * dates, flags, references and descriptive names. Every total is a stored value rather than a
 * computed one, so Registration_Remain does not change when Registration_Paid or
 * Registration_Return change. Whoever fills the object must supply numbers that agree with each
 * other.
 */
using System;

namespace Solmedex.Model.Views
{
    public class ClassFinancial
    {
        /// <summary>
        /// Registration_Count sits beside three per-kind counts, and nothing here checks that the
        /// three add up to it.
        /// </summary>
        public int Registration_Count { get; set; }
        public int Registration_Count_FullSession { get; set; }
        public int Registration_Count_EverySession { get; set; }
        public int Registration_Count_MultiSession { get; set; }
        public int Class_Sex { get; set; }
        public int Class_Capacity { get; set; }
        public int Class_SessionCount { get; set; }
        public int Class_Duration { get; set; }
        public int Class_RollPrintCount { get; set; }
        public int Class_AllowedAbsentCount { get; set; }

        /// <summary>
        /// Registration_FinalSalary also has FullSession, EverySession and MultiSession variants.
        /// These are kept as separate decimals, and no sum between them is enforced.
        /// </summary>
        public decimal Registration_FinalSalary { get; set; }
        public decimal Registration_FinalSalary_FullSession { get; set; }
        public decimal Registration_FinalSalary_EverySession { get; set; }
        public decimal Registration_FinalSalary_MultiSession { get; set; }
        /// <summary>
        /// Tax and ForceTax are decimals here, while ClassPoll stores Registration_Tax and
        /// Registration_ForceTax as ints. Copying from one to the other needs a cast and drops any
        /// fraction, so 12.5 becomes 12.
        /// </summary>
        public decimal Tax { get; set; }
        public decimal ForceTax { get; set; }
        public decimal Class_ClearedPrice { get; set; }
        public decimal Class_Salary { get; set; }
        public decimal Class_SessionSalary { get; set; }
        public decimal Class_ForceSalary { get; set; }
        public decimal Registration_Salary { get; set; }
        public decimal Registration_Stuff { get; set; }
        public decimal Registration_Discount { get; set; }
        public decimal Registration_Paid { get; set; }
        public decimal Registration_Return { get; set; }
        public decimal Registration_Remain { get; set; }
        public decimal Class_PaymentPrice { get; set; }

        /// <summary>
        /// All four class dates are nullable, so a class with no exam date carries null in
        /// Class_ExamDate rather than DateTime.MinValue.
        /// </summary>
        public DateTime? Class_BeginDate { get; set; }
        public DateTime? Class_MidTermDate { get; set; }
        public DateTime? Class_EndDate { get; set; }
        public DateTime? Class_ExamDate { get; set; }

        public bool Class_Closed { get; set; }
        public bool Class_Suspend { get; set; }
        public bool Class_Out { get; set; }
        /// <summary>
        /// Class_Online is a byte rather than a bool, so it can hold more than two states, unlike
        /// the flags around it.
        /// </summary>
        public byte Class_Online { get; set; }
        public bool Class_StudentShow { get; set; }
        public bool Class_GuestShow { get; set; }

        public long Class_ID { get; set; }

        public long Class_Term_Ref { get; set; }

        public long Class_Department_Ref { get; set; }

        public long Class_Course_Ref { get; set; }

        public long Class_ClassType_Ref { get; set; }

        public long CourseGroup_ID { get; set; }

        public long Class_Branch_Ref { get; set; }

        /// <summary>
        /// Teacher_ID is the only nullable ID in this group. The Class_ references and
        /// CourseGroup_ID read 0 when unset.
        /// </summary>
        public long? Teacher_ID { get; set; }

        public string Class_Property { get; set; }

        public string Class_Title { get; set; }

        public string Class_Description { get; set; }

        public string Class_EduDescription { get; set; }

        public string Course_Name { get; set; }

        public string Course_LName { get; set; }

        public string Teacher_LLName { get; set; }

        public string Teacher_Code { get; set; }

        public string Teacher_NCode { get; set; }

        public string Teacher_Picture { get; set; }

        public string Teacher_FName { get; set; }

        public string Teacher_LName { get; set; }

        public string Teacher_LFName { get; set; }

        public string Term_Name { get; set; }

        public string Term_LName { get; set; }

        public string Department_Name { get; set; }

        public string Branch_Name { get; set; }

        public string Branch_LName { get; set; }

        public string ClassType_Name { get; set; }

        public string CourseGroup_Name { get; set; }
    }
}
