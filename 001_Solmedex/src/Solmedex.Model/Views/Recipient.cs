using System;

namespace Solmedex.Model.Views
{
    public class Recipient
    {
        public Guid? User_ID { get; set; }
        public string Full_Name { get; set; }
        public string Course_Name { get; set; }
        public bool Checked { get; set; }
    }
}
