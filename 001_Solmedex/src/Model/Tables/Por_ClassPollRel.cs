/*
 * Links a class reference to a poll reference under its own ID, with two independent bool flags
 * and no logic.
 */
namespace Solmedex.Model.Tables
{
    public class Por_ClassPollRel
    {
        public long ClassPollRel_ID { get; set; }
        public long ClassPollRel_Class_Ref { get; set; }
        public long ClassPollRel_Poll_Ref { get; set; }
        public bool ClassPollRel_Transcript { get; set; }
        public bool ClassPollRel_Registration { get; set; }
    }
}
