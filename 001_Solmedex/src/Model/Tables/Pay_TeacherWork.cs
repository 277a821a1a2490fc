/*
 * A mutable object made only of auto-properties with no behavior, so nothing here enforces any
 * relationship between these values.
 */
namespace Solmedex.Model.Tables
{
    public class Pay_TeacherWork
    {
        public long TeacherWork_ID { get; set; }
        public long TeacherWork_Teacher_Ref { get; set; }
        public long TeacherWork_Class_Ref { get; set; }
        public long TeacherWork_PersonelPremiumDtl_Ref { get; set; }
        /// <summary>
        /// Nullable, so an unset value is null here, while the non-nullable references above
        /// default to 0 when never assigned.
        /// </summary>
        public long? TeacherWork_Count_PersonelPremiumDtl_Ref { get; set; }
        public long? TeacherWork_Hour_PersonelPremiumDtl_Ref { get; set; }
        public int TeacherWork_SessionCount { get; set; }
        public decimal TeacherWork_PayPrice { get; set; }
        public int TeacherWork_Hour { get; set; }
        public int TeacherWork_Minute { get; set; }
    }
}
