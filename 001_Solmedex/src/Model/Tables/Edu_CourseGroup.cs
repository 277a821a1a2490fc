namespace Solmedex.Model.Tables
{
    /// <summary>
    /// Holds only an ID and name for a course group.
    /// </summary>
    public class Edu_CourseGroup
    {
        public long CourseGroup_ID { get; set; }
        public string CourseGroup_Name { get; set; }
    }
}
