namespace Solmedex.Model.Views
{
    /// <summary>
    /// The day name and times are display strings only.
    /// </summary>
    public class ClassTimes
    {
        public string Day_Name { get; set; }
        public string ClassTime_BeginTime { get; set; }
        public string ClassTime_EndTime { get; set; }
    }
}
