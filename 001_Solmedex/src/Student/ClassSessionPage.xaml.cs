/*
 * Lists a class's sessions and lets the student confirm or deny that each session took place.
 * Sessions load once, on the first appearance when online, through ApiTeacher. The list is held in
 * an ObservableCollection so that a single row can be replaced after a confirmation without
 * rebinding the whole list. The page is its own binding context, which exposes FooterIsVisible
 * when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solmedex.Helpers;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
    public partial class ClassSessionPage : ContentPage
    {
        bool _firstAppearance = true;
		public string ClassID { get; set; }
		/// <summary>
		/// True when the loaded list is empty; as a plain property, it reaches bindings only
		/// through the BindingContext reset in GetClassSessions.
		/// </summary>
		public bool FooterIsVisible { get; private set; }
		/// <summary>
		/// Also searched and updated by Tapped; it is null until a load succeeds.
		/// </summary>
		public ObservableCollection<ClassSessions> MySessionList { get; private set; }
		public ClassSessionPage ()
		{												
			InitializeComponent ();
		}
		public ClassSessionPage(string clsID)
		{
			InitializeComponent();
			ClassID = clsID;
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
					await GetClassSessions();
				}
				else
				{
					string messsge = "اینترنت شما قطع است";
					DependencyService.Get<IMessage>().ShortTime(messsge);
				}

			}
		}

		private async System.Threading.Tasks.Task GetClassSessions()
		{
			try
			{
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
				DependencyService.Get<ILodingPageService>().ShowLoadingPage();
				ApiTeacher apiTeacher = new ApiTeacher();
                List<ClassSessions> sessions = new List<ClassSessions>();
				sessions = await apiTeacher.SelectAllClassSessionsAsync(ClassID, Settings.AccessToken);
                MySessionList = new ObservableCollection<ClassSessions>(sessions);
                FooterIsVisible = sessions.Count == 0;
                // The list source is set on the main thread, so it may be applied after the lines
                // below have run.
                Device.BeginInvokeOnMainThread(() => {
                    SessionsListView.ItemsSource = MySessionList;
                });
                // Clearing and then resetting the context forces FooterIsVisible to be read again.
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

		/// <summary>
		/// Each tap sends an answer: "1" when the user chooses yes and "0" when the user chooses
		/// no, so answering no records a denial rather than cancelling.
		/// </summary>
		private async void Tapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
		{
            ClassSessions session = e.Item as ClassSessions;
            var result = await DisplayAlert("اخطار", "آیا برگزاری جلسه " + session.ClassSessions_No.ToString() + " را تایید می نمایید؟", "بله", "خیر");
            string confirm = result ? "1" : "0";
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiStudent apiStudent = new ApiStudent();
                var response = await apiStudent.SessionConfirmAsync(session.ClassSessions_ID.ToString(),confirm, Settings.AccessToken);
                if (response.IsSuccessStatusCode)
                {
                    // The matching session is found by ID, its confirmed flag is set to the
                    // answer, and the tapped item is stored at that index; replacing an element of
                    // the ObservableCollection raises a change notification, so the row redraws.
                    ClassSessions found = MySessionList.FirstOrDefault(x=>x.ClassSessions_ID==session.ClassSessions_ID);
                    if (found!=null)
                    {
						session.ClassSessions_StudentConfirmed = result;
						var index = MySessionList.IndexOf(found);
						MySessionList[index] = session;
                        DependencyService.Get<IMessage>().ShortTime("عملیات مورد نظر انجام شد");
                    }
                }
                else
                {
                  DependencyService.Get<IMessage>().ShortTime("عملیات مورد نظر متاسفانه به علت بروز خطا انجام نشد");  
                }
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
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
			// Clearing the selection lets the same row be tapped again.
			ListView lv = sender as ListView;
			if (lv != null) lv.SelectedItem = null;
		}

	}
}
