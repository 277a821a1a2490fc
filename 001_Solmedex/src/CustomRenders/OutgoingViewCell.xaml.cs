/*
 * Code-behind for the cell used for comments that are not incoming; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public partial class OutgoingViewCell : ViewCell
    {
        public OutgoingViewCell()
        {
            InitializeComponent();
        }
    }
}
