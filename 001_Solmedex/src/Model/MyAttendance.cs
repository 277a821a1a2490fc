namespace Solmedex.Model
{
    /// <summary>
    /// One row per student, combining student details with that student's attendance fields.
    /// Attendance_Status is a raw byte that nothing here interprets.
    /// </summary>
    public class MyAttendance
    {
        public long Registration_ID { get; set; }
        public string Student_Code { get; set; }
        public string Student_NCode { get; set; }
        public string Student_FName { get; set; }
        public string Student_LName { get; set; }
        public string Student_Picture { get; set; }
        public long Attendance_ID { get; set; }
        public byte Attendance_Status { get; set; }
        public string Attendance_Deferment { get; set; }
        public string Attendance_Description { get; set; }
        public string Attendance_SmallDesc { get; set; }
    }
}
