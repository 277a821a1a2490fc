using System;
using System.ComponentModel;

namespace Solmedex.Model.Views
{
    /// <summary>
    /// Only Stuffs_Price and Class_FinalSalary raise change notifications. The other fields do not
    /// update bound views after binding.
    /// </summary>
    public class Classes : INotifyPropertyChanged
    {
        decimal stuffsPrice;

        public event PropertyChangedEventHandler PropertyChanged;

        public long Class_ID { get; set; }
        public long Class_Department_Ref { get; set; }
        public string Class_Title { get; set; }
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
        public decimal Stuffs_Price
        {
            get { return stuffsPrice; }
            // Setting this does not announce Class_FinalSalary, so callers must also assign
            // Class_FinalSalary for the total to refresh.
            set
            {
                stuffsPrice = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Stuffs_Price)));
            }
        }
        /// <summary>
        /// The total is always recomputed from Class_Salary and Stuffs_Price. For example,
        /// 1,000,000 + 150,000 gives 1,150,000.
        /// </summary>
        public decimal Class_FinalSalary
        {
            get { return Class_Salary + Stuffs_Price; }
            // The assigned value is ignored. Assigning anything only raises the change
            // notification, so bindings re-read the computed total.
            set { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Class_FinalSalary))); }
        }
        public bool ShowStuff { get; set; }
        public bool IsOpen { get; set; }
    }
}
