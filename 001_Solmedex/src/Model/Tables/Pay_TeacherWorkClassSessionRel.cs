/*
 * Pairs two long identifiers under its own ID; there is no logic, so nothing here stops duplicate
 * pairs.
 */
namespace Solmedex.Model.Tables
{
    public class Pay_TeacherWorkClassSessionRel
    {
        public long TeacherWorkClassSessionRel_ID { get; set; }
        public long TeacherWorkClassSessionRel_TeacherWork_Ref { get; set; }
        public long TeacherWorkClassSessionRel_ClassSessions_Ref { get; set; }
    }
}
