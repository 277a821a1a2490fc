using System.Collections.Generic;

namespace Solmedex.Model
{
    /// <summary>
    /// The base constructor copies the given scores into the list. The student fields start empty
    /// and are set separately.
    /// </summary>
    public class MyScoreModel : List<MyEdu_Score>
    {
        public MyScoreModel(IEnumerable<MyEdu_Score> scores) : base(scores)
        {
        }

        public long Registration_ID { get; set; }
        public string Student_Code { get; set; }
        public string Student_NCode { get; set; }
        public string Student_FName { get; set; }
        public string Student_LName { get; set; }
        public string Student_Picture { get; set; }
    }
}
