/*
 * Type record scoped by a required company reference and an optional, nullable branch reference;
 * plain properties only.
 */
namespace Solmedex.Model.Tables
{
    public class Por_CourseGroupType
    {
        public long CourseGroupType_ID { get; set; }
        public long CourseGroupType_Company_Ref { get; set; }
        public long? CourseGroupType_Branch_Ref { get; set; }
        public string CourseGroupType_Name { get; set; }
        public bool CourseGroupType_Active { get; set; }
    }
}
