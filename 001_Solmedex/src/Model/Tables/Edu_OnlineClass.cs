namespace Solmedex.Model.Tables
{
    /// <summary>
    /// OnlineClass_Status is a plain int that nothing here interprets.
    /// </summary>
    public class Edu_OnlineClass
    {
        public long OnlineClass_ID { get; set; }
        public string OnlineClass_Title { get; set; }
        public int OnlineClass_Status { get; set; }
    }
}
