/*
 * Code-behind for the cell that shows incoming request comments; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public partial class IncomingViewCell : ViewCell
    {
        public IncomingViewCell()
        {
            InitializeComponent();
        }
    }
}
