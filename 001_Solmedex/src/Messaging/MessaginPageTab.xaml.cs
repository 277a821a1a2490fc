using Xamarin.Forms;

namespace Solmedex.Messaging
{
    public partial class MessaginPageTab : TabbedPage
    {
        public MessaginPageTab()
        {
            InitializeComponent();
            // One TrashPage is shared by the inbox and sent tabs so deletes in either update its
            // badge.
            TrashPage trashPage = new TrashPage();
            Children.Add(new InboxPage(trashPage));
            Children.Add(new SentPage(trashPage));
            Children.Add(trashPage);
        }
    }
}
