/*
 * Selectable recipient row in which only Checked raises PropertyChanged, so bindings on the other
 * properties do not refresh when those values change.
 */
using System;
using System.ComponentModel;

namespace Solmedex.Model.Views
{
    public class Recipient : INotifyPropertyChanged
    {
        bool isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid? User_ID { get; set; }
        public string Full_Name { get; set; }
        public string Course_Name { get; set; }
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                // The event fires on every set, even when the new value equals the old one.
                isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Checked)));
            }
        }
    }
}
