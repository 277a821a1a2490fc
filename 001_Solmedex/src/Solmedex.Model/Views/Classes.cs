using System;

namespace Solmedex.Model.Views
{
    public class Classes
    {
        public long Class_ID { get; set; }
        public long Class_Department_Ref { get; set; }
        public string Course_Name { get; set; }
        public string Term_Name { get; set; }
        public string Department_Name { get; set; }
        public string ClassType_Name { get; set; }
        public string Class_Property { get; set; }
        public DateTime? Class_BeginDate { get; set; }
        public DateTime? Class_MidTermDate { get; set; }
        public DateTime? Class_ExamDate { get; set; }
        public DateTime? Class_EndDate { get; set; }
        public int Class_SalaryType { get; set; }
        public decimal Class_Salary { get; set; }
        public decimal Class_SessionSalary { get; set; }
        public int Class_SessionCount { get; set; }
        public decimal Stuffs_Price { get; set; }
        public decimal Class_FinalSalary { get; set; }
        public bool ShowStuff { get; set; }
        public bool IsOpen { get; set; }
    }
}
