/*
 * A resource under a course, held in plain properties; CourseResource_Visit is a stored long
 * counter and CourseResource_Active a flag, and neither has logic here.
 */
namespace Solmedex.Model.Tables
{
    public class Por_CourseResource
    {
        public long CourseResource_ID { get; set; }
        public long CourseResource_Course_Ref { get; set; }
        public string CourseResource_Name { get; set; }
        public string CourseResource_Image { get; set; }
        public string CourseResource_Text { get; set; }
        public bool CourseResource_Active { get; set; }
        public long CourseResource_Visit { get; set; }
    }
}
