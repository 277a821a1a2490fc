using System;

namespace Solmedex.Model.Views
{
    /// <summary>
    /// Adds the session date to the attendance fields. The status byte is not interpreted here.
    /// </summary>
    public class Attendance
    {
        public long Attendance_ID { get; set; }
        public long Attendance_Registration_Ref { get; set; }
        public DateTime ClassSessions_Date { get; set; }
        public byte Attendance_Status { get; set; }
        public string Attendance_Deferment { get; set; }
        public string Attendance_Description { get; set; }
        public string Attendance_SmallDesc { get; set; }
    }
}
