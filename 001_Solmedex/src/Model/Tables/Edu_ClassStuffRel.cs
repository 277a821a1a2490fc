using System.ComponentModel;

namespace Solmedex.Model.Tables
{
    /// <summary>
    /// Only Stuff_Checked raises change notifications, so ticking an item updates bound views.
    /// Price and count changes do not.
    /// </summary>
    public class Edu_ClassStuffRel : INotifyPropertyChanged
    {
        bool isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public long ClassStuffRel_ID { get; set; }
        public byte ClassStuffRel_Type { get; set; }
        public decimal ClassStuffRel_Price { get; set; }
        public string Stuff_Name { get; set; }
        public int StuffCount { get; set; }
        public bool Stuff_Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Stuff_Checked)));
            }
        }
    }
}
