/*
 * A tabbed page that holds the credit increase page and then the credit history page, and copies
 * the selected tab's title onto itself whenever the tab changes.
 */
using System;
using Xamarin.Forms;

namespace Solmedex.Student
{
    public partial class CreditPaymentsTab : TabbedPage
    {
        public CreditPaymentsTab()
        {
            InitializeComponent();

            Children.Add(new IncCreditPage());
            Children.Add(new CreditHistoryPage());
        }

        void Handle_CurrentPageChanged(object sender, EventArgs e)
        {
            if (CurrentPage != null)
            {
                Title = CurrentPage.Title;
            }
        }
    }
}
