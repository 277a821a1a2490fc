/*
 * Shows a class's time table, loaded once on the first appearance when online. With Typ 0 the ID
 * is a registration ID, and the times come from the student API using the access token; any other
 * Typ treats it as a class ID read through ApiBase without a token.
 */
using System;
using System.Collections.Generic;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
	public partial class ClassTimePage : ContentPage
	{
		public bool FooterIsVisible { get; private set; }
		bool _firstAppearance = true;
		/// <summary>
		/// Holds either a registration ID or a class ID, depending on Typ; ClassInfoTab passes a
		/// class ID with Typ 1.
		/// </summary>
		private string RegID;
		private int Typ;
		public ClassTimePage (string regID, int typ)
		{
			InitializeComponent ();
			RegID = regID;
            Typ = typ;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (_firstAppearance)
			{
				_firstAppearance = false;
				NetworkAccess access = Connectivity.NetworkAccess;
				if (access == NetworkAccess.Internet)
				{
					await GetClassTime();
				}
				else
				{
					string messsge = "اینترنت شما قطع است";
					DependencyService.Get<IMessage>().ShortTime(messsge);
				}

			}
		}

		private async System.Threading.Tasks.Task GetClassTime()
		{
			try
			{
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
				DependencyService.Get<ILodingPageService>().ShowLoadingPage();
				ApiStudent apiStudent = new ApiStudent();
                List<ClassTimes> times = new List<ClassTimes>();
                if (Typ==0)
                {
                    times = await apiStudent.SelectClassTimeWithRegIDAsync(RegID, Settings.AccessToken);
                }
                else
                {
                    ApiBase apiBase = new ApiBase();
                    times = await apiBase.SelectClassTimeAsync(RegID);
                }
                ClassTimeListView.ItemsSource = times;
 				// An empty result makes FooterIsVisible true; the context reset that follows is
 				// what makes the binding see the new value.
 				FooterIsVisible = times.Count == 0;
				this.BindingContext = null;
				this.BindingContext = this;
                DependencyService.Get<ILodingPageService>().HideLoadingPage();               
			}
			catch (Exception ex)
			{
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
				if (ex.Message.Contains("401"))
				{
					await Navigation.PushAsync(new Login());
				}
				else
				{
					DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
				}
			}
			
		}

	}
}
