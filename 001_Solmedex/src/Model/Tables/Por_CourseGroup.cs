/*
 * Besides its own properties it carries CourseGroupType_Name, which matches the name property of
 * Por_CourseGroupType, so one object can hold a group and its type's name.
 */
namespace Solmedex.Model.Tables
{
    public class Por_CourseGroup
    {
        public long CourseGroup_ID { get; set; }
        public long CourseGroup_CourseGroupType_Ref { get; set; }
        public string CourseGroup_Name { get; set; }
        public string CourseGroup_Image { get; set; }
        public bool CourseGroup_Active { get; set; }
        public string CourseGroup_Description { get; set; }
        public string CourseGroupType_Name { get; set; }
    }
}
