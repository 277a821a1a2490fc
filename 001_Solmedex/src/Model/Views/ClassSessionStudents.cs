namespace Solmedex.Model.Views
{
    /// <summary>
    /// A student-side view of a session. It has only the student confirmation flag, with no teacher
    /// flag.
    /// </summary>
    public class ClassSessionStudents
    {
        public long ClassSessions_ID { get; set; }
        public string Course_Name { get; set; }
        public string Class_Title { get; set; }
        public string ClassSessions_BeginTime { get; set; }
        public string ClassSessions_EndTime { get; set; }
        public string Room_Name { get; set; }
        public bool ClassSessions_StudentConfirmed { get; set; }
    }
}
