using System.Threading.Tasks;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex
{
    public partial class MainPageDetail : ContentPage
    {
        /// <summary>
        /// Company info loads once per page instance. Returning from pushed pages keeps the name
        /// already shown.
        /// </summary>
        private bool _firstAppearance = true;

        public MainPageDetail()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                // The flag is already cleared, so going offline on first appearance is never
                // retried on this instance.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await GetCompanyInfo();
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                }
            }
        }

        /// <summary>
        /// Any failure, including a null company, is caught and shown as a generic error.
        /// </summary>
        private async Task GetCompanyInfo()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiBase api = new ApiBase();
                var company = await api.SelectDefaultCompanyAsync();
                lblCompanyName.Text = company.Company_Name;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }
            catch
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
            }
        }
    }
}
