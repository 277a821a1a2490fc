namespace Solmedex.Model.Views
{
    public class ClassSessionStudents
    {
        public long ClassSessions_ID { get; set; }
        public string Course_Name { get; set; }
        public bool ClassSessions_StudentConfirmed { get; set; }
    }
}
