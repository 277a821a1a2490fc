/*
 * Course data as plain properties; Course_Visitors is a long counter, and there is no increment
 * logic in this class.
 */
namespace Solmedex.Model.Tables
{
    public class Por_Course
    {
        public long Course_ID { get; set; }
        public long Course_CourseGroup_Ref { get; set; }
        public string Course_Name { get; set; }
        public string Course_Image { get; set; }
        public string Course_Description { get; set; }
        public bool Course_Active { get; set; }
        public long Course_Visitors { get; set; }
    }
}
