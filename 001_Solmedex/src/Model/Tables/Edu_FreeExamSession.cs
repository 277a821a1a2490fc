using System;

namespace Solmedex.Model.Tables
{
    public class Edu_FreeExamSession
    {
        public long FreeExamSession_ID { get; set; }
        public DateTime? FreeExamSession_Date { get; set; }
        public string FreeExamSession_BeginTime { get; set; }
        public string FreeExamSession_EndTime { get; set; }
        public int FreeExamSession_Capacity { get; set; }
        public int RegisteredCount { get; set; }

        /// <summary>
        /// Capacity is checked first, so a full session reports full even after its date has
        /// passed. A null date never counts as past.
        /// </summary>
        public string Status
        {
            get
            {
                if (FreeExamSession_Capacity <= RegisteredCount)
                    return "ظرفیت تکمیل است";
                if (FreeExamSession_Date < DateTime.Now.Date)
                    return "برگزار شده است";
                return "درحال ثبت نام";
            }
        }
        /// <summary>
        /// This compares against the exact text returned by Status, so any change to that text must
        /// be made here too.
        /// </summary>
        public bool CanSelect { get { return Status == "درحال ثبت نام"; } }
    }
}
