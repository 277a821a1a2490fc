/*
 * A contact message record with answer fields stored next to the message; no logic ties them
 * together.
 */
using System;

namespace Solmedex.Model.Tables
{
    public class Por_Contact
    {
        public long Contact_ID { get; set; }
        public long Contact_Company_Ref { get; set; }
        public long? Contact_Branch_Ref { get; set; }
        public string Contact_FullName { get; set; }
        public string Contact_Email { get; set; }
        public string Contact_Phone { get; set; }
        public string Contact_Subject { get; set; }
        public string Contact_Text { get; set; }
        public DateTime Contact_Date { get; set; }
        public bool Contact_Read { get; set; }
        public bool Contact_Answered { get; set; }
        /// <summary>
        /// Nullable, so an unanswered message can hold null; nothing here keeps it consistent with
        /// Contact_Answered.
        /// </summary>
        public DateTime? Contact_AnswerDate { get; set; }
        public string Contact_AnswerText { get; set; }
        /// <summary>
        /// A single byte, so its values range from 0 to 255.
        /// </summary>
        public byte Contact_Type { get; set; }
    }
}
