namespace Solmedex.Model.Tables
{
    /// <summary>
    /// Score is a double. The exam score type and final flag are copied onto each score row.
    /// </summary>
    public class Edu_Score
    {
        public long Score_ID { get; set; }
        public long Score_Registration_Ref { get; set; }
        public long Score_Exam_Ref { get; set; }
        public long Score_ExamScore_Ref { get; set; }
        public double Score_Score { get; set; }
        public byte ExamScore_Type { get; set; }
        public bool ExamScore_FinalScore { get; set; }
    }
}
