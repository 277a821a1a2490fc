using System.ComponentModel;

namespace Solmedex.Model
{
    /// <summary>
    /// The same score fields as Edu_Score, plus the score definition fields. Only Score_Score
    /// notifies, so only the score refreshes bound views after binding.
    /// </summary>
    public class MyEdu_Score : INotifyPropertyChanged
    {
        double score;

        public event PropertyChangedEventHandler PropertyChanged;

        public long Score_ID { get; set; }
        public long Score_Registration_Ref { get; set; }
        public long Score_Exam_Ref { get; set; }
        public long Score_ExamScore_Ref { get; set; }
        public double Score_Score
        {
            get { return score; }
            // The event is raised even when the value does not change.
            set
            {
                score = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Score_Score)));
            }
        }
        public string ExamScore_Name { get; set; }
        public string ExamScore_LName { get; set; }
        public int ExamScore_Order { get; set; }
        public double ExamScore_TopOfScore { get; set; }
        public byte ExamScore_Type { get; set; }
        public bool ExamScore_FinalScore { get; set; }
        public string ExamScore_CalcParam { get; set; }
        public string ExamScore_Formula { get; set; }
        public string ExamScore_FormulaDesc { get; set; }
    }
}
