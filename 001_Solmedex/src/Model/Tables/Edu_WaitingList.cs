using System;

namespace Solmedex.Model.Tables
{
    /// <summary>
    /// Only ClassType_Ref is nullable, so every other reference must hold a value. Registered,
    /// Canceled and Ok are independent flags, so nothing here stops them from conflicting.
    /// </summary>
    public class Edu_WaitingList
    {
        public long WaitingList_Branch_Ref { get; set; }
        public long WaitingList_Student_Ref { get; set; }
        public long WaitingList_Course_Ref { get; set; }
        public long? WaitingList_ClassType_Ref { get; set; }
        public string WaitingList_Description { get; set; }
        public long WaitingList_Department_Ref { get; set; }
        public long WaitingList_Term_Ref { get; set; }
        public decimal WaitingList_Salary { get; set; }
        public decimal WaitingList_SessionSalary { get; set; }
        public int WaitingList_SessionCount { get; set; }
        public DateTime WaitingList_Date { get; set; }
        public DateTime WaitingList_RegDate { get; set; }
        public byte WaitingList_Referral { get; set; }
        public bool WaitingList_Registered { get; set; }
        public bool WaitingList_Canceled { get; set; }
        public bool WaitingList_Ok { get; set; }
    }
}
