/*
 * Content page that shows a title above an HTML string rendered in a web view; its button returns
 * to the previous page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    public partial class ViewHtmlData : ContentPage
    {
        string htmlContent;
        /// <summary>
        /// This constructor leaves the title and the web view empty.
        /// </summary>
        public ViewHtmlData()
        {
            InitializeComponent();
        }
        public ViewHtmlData(string title, string html)
        {
            InitializeComponent();
            lblTitle.Text = title;
            htmlContent = html;
            var htmlSource = new HtmlWebViewSource();
            htmlSource.Html = htmlContent;
            webview.Source = htmlSource;
        }
        async private void Handle_Clicked(object sender, EventArgs e)
        {
            // ConfigureAwait(false) is harmless here because no UI work follows the await.
            await Navigation.PopAsync().ConfigureAwait(false);
        }
    }
}
