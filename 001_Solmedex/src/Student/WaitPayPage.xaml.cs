/*
 * Stores the waiting-list id passed to its constructor in WaitID and otherwise only loads its
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Solmedex.Student
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPayPage : ContentPage
    {
        string WaitID;
        public WaitPayPage()
        {
            InitializeComponent();
        }

        public WaitPayPage(string waitId) : this()
        {
            WaitID = waitId;
        }

      
    }


}
