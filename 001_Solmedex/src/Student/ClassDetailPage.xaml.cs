/*
 * Shows one class's details to a student and registers the student for it. On the first appearance
 * with internet, GetClassInfo loads the branch registration settings and the class, rewrites the
 * class's salary fields by salary type, and then GetStuffs prices the class's stuff items; the
 * class model then becomes the binding context. The register button sends the class and the
 * checked stuff items, then fetches the new registration's prices to choose between the info page
 * and the payment page. Toggling an item recomputes the stuff total on the same shared class
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Student
{
	public partial class ClassDetailPage : ContentPage
	{
		/// <summary>
		/// Class ID given to the constructor and used for every load on this page.
		/// </summary>
		private string ClassID;
		/// <summary>
		/// Filled by GetClassInfo and used as the binding context; it stays null when loading never
		/// reached the class fetch, which the register handler checks.
		/// </summary>
		private Classes clsModel;

        /// <summary>
        /// Stuff items of the class; GetStuffs sets each item's StuffCount, and Handle_Clicked_2
        /// toggles each item's Stuff_Checked flag.
        /// </summary>
        List<Edu_ClassStuffRel> Stufflist { get; set; }

		/// <summary>
		/// Branch registration settings; GetStuffs reads RegSetting_ForcedBuyStuff from it, so it
		/// must be loaded before GetStuffs runs.
		/// </summary>
		Por_RegSetting RegSetting { get; set; }
		public ClassDetailPage (string clsID)
		{
			InitializeComponent ();
			ClassID = clsID;
		}
		/// <summary>
		/// Loading runs once per page instance, so later appearances, such as returning from a
		/// pushed page, keep the data already loaded.
		/// </summary>
		bool _firstAppearance=true;
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (_firstAppearance)
			{
				_firstAppearance = false;
				NetworkAccess access = Connectivity.NetworkAccess;
				if (access == NetworkAccess.Internet)
				{
					await GetClassInfo(ClassID);
					// Clearing the context first makes every binding read clsModel again, even
					// when the same object is set again.
					this.BindingContext = null;
					this.BindingContext = clsModel;
				}
				else
				{
					string messsge = "اینترنت شما قطع است";					
					DependencyService.Get<IMessage>().ShortTime(messsge);
				}

			}
		}

		private async Task GetClassInfo(string clsID)
		{
			try
			{
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
				DependencyService.Get<ILodingPageService>().ShowLoadingPage();
				ApiBase apiBase = new ApiBase();
				// Settings are fetched before the class because GetStuffs, at the end of this
				// block, needs both of them.
				RegSetting = await apiBase.SelectRegSettingAsync(Settings.Branch_ID);
				clsModel = await apiBase.SelectClassAsync(clsID);
				decimal salary= 0;
				decimal SeSalary = 0;
				int seCount = 0;
				// Types 0 and 1 keep the whole-course Class_Salary and zero the session salary;
				// type 2 charges one session; types 3 and 4 charge session salary times session
				// count, e.g. 150000 × 12 = 1800000. Any other type leaves both figures at 0.
				switch (clsModel.Class_SalaryType)
				{
					case 0:
						seCount = 0;
						salary = clsModel.Class_Salary; break;
					case 1:
						seCount = 0;
						salary = clsModel.Class_Salary; break;
					case 2:
						seCount = 1;
						SeSalary = clsModel.Class_SessionSalary;
						salary = clsModel.Class_SessionSalary; break;
					case 3:
						SeSalary = clsModel.Class_SessionSalary;
						seCount = clsModel.Class_SessionCount;
						salary = SeSalary*seCount; break;
					case 4:
						SeSalary = clsModel.Class_SessionSalary;
						seCount = clsModel.Class_SessionCount;
						salary = SeSalary * seCount; break;
					default: break;
				}
				// The computed figures overwrite the server values on the model, so the bound
				// fields show the price for each type.
				clsModel.Class_Salary = salary;
				clsModel.Class_SessionSalary = SeSalary;
				await GetStuffs(clsID);
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
			}
			catch (Exception ex)
			{

				DependencyService.Get<ILodingPageService>().HideLoadingPage();
				// An unauthorised response is recognised only by "401" in the exception text,
				// which sends the user to the login page.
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
		/// Prices the stuff items. A type 0 item counts once; any other type counts once per
		/// session, using the class's Class_SessionCount as loaded. Only checked items enter
		/// Stuffs_Price, e.g. a checked 20000 item of type 1 in a 10-session class adds 200000.
		/// </summary>
		private async Task GetStuffs(string clsID)
		{
			ApiBase apiBase = new ApiBase();
			Stufflist = await apiBase.SelectAllClassStuffAsync(clsID);
			decimal sumStuff = 0;
			foreach (Edu_ClassStuffRel stuff in Stufflist)
			{
				if (stuff.ClassStuffRel_Type==0)
				{
					stuff.StuffCount = 1;
				}
				else
				{
					stuff.StuffCount = clsModel.Class_SessionCount;
				}
				if (stuff.Stuff_Checked)
				{
					sumStuff += stuff.ClassStuffRel_Price * stuff.StuffCount;
				}
			}
			clsModel.Stuffs_Price = sumStuff;		
			// When the branch forces buying stuff, the list is hidden and not bound, yet checked
			// items still count in Stuffs_Price and are still sent with the registration.
			clsModel.ShowStuff = !RegSetting.RegSetting_ForcedBuyStuff;
			if (clsModel.ShowStuff)
			{
			ClassListView.ItemsSource = Stufflist;
			}
		}


		/// <summary>
		/// Registers the student after a confirmation dialog. The session count sent is rewritten
		/// by salary type: 0 for types 0 and 1 and for any unknown type, 1 for type 2, and the
		/// class's own count for types 3 and 4. This change stays on the bound model.
		/// </summary>
		private async void Handle_Clicked(object sender, EventArgs e)
		{
			if (clsModel==null)
			{
				await DisplayAlert("خطا", "کلاسی جهت ثبت نام یافت نشد", "تایید");
				return;
			}
			bool result = await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
			if (!result) return;

			int seCount = 0;
			switch (clsModel.Class_SalaryType)
			{
				case 0:
					seCount = 0; break;
				case 1:
					seCount = 0 ; break;
				case 2:
					seCount = 1; break;
				case 3:
					seCount = clsModel.Class_SessionCount; break;
				case 4:
					seCount = clsModel.Class_SessionCount; break;
				default: break;
			}
			clsModel.Class_SessionCount = seCount;
			RegisterModel registerModel = new RegisterModel();
			registerModel.Basket = clsModel;
			registerModel.StuffList = new List<Edu_ClassStuffRel>();
			// Only checked stuff items are sent; unchecked ones are left out of the request.
			foreach (Edu_ClassStuffRel stuff in Stufflist)
			{
				if (stuff.Stuff_Checked)
				{
					registerModel.StuffList.Add(stuff);
				}
			}
			
			try
			{
				DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
				DependencyService.Get<ILodingPageService>().ShowLoadingPage();
				ApiStudent apiStudent = new ApiStudent();
				var response = await apiStudent.InsertRegistrationAsync(
					Settings.Customer_ID, Settings.Branch_ID,
					Settings.Company_ID, registerModel,
					Settings.AccessToken);
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
				if (response.IsSuccessStatusCode)
				{
					// The body is a JSON-encoded string, so backslashes and the surrounding quotes
					// are stripped to get the bare registration ID.
					string retRegID = response.Content.ReadAsStringAsync().Result;
					retRegID = retRegID.Replace("\\", "").Trim('"');
					DependencyService.Get<ILodingPageService>().ShowLoadingPage();
					var prices = await apiStudent.SelectRegistrationPricesAsync(retRegID, Settings.AccessToken);
					DependencyService.Get<ILodingPageService>().HideLoadingPage();
					// A final salary of zero or less means nothing is owed, so the registration is
					// shown as complete; otherwise the user may pay now or view the pending
					// registration.
					if (prices.Registration_FinalSalary <= 0)
					{
						await DisplayAlert("پیام", "ثبت نام شما با موفقیت انجام شد", "تایید");
						await Navigation.PushAsync(new RegistrationInfo(retRegID,clsModel.Class_ID.ToString()));
					}
					else 
					{
						var ret = await DisplayAlert("پیام", " ثبت نام شما بصورت موقت و تایید نشده ثبت شد. جهت تایید ثبت نام٬ می بایست حداقل شهریه را پرداخت نمایید", "پرداخت", "بعدا");
						if (ret)
						{
							await Navigation.PushAsync(new CreditPaymentPage(retRegID,"reg"));
						}
						else
							await Navigation.PushAsync(new RegistrationInfo(retRegID, clsModel.Class_ID.ToString()));
					}
				}
				else
				{
					// On a failed status, the server's text, unquoted the same way, is shown as
					// the message.
					var msg = response.Content.ReadAsStringAsync().Result;
					msg = msg.Replace("\\", "").Trim('"');
					await DisplayAlert("پیام", msg, "تایید");
				}
			}
			catch (Exception ex)
			{
				// Hiding the loading page here covers exceptions thrown while it is still shown.
				DependencyService.Get<ILodingPageService>().HideLoadingPage();
				DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
			}			
		}

		private async void Handle_Clicked_1(object sender, EventArgs e)
		{
			await Navigation.PopAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Toggles the stuff item taken from the button's CommandParameter, then recomputes
		/// Stuffs_Price from every checked item using the StuffCount set in GetStuffs.
		/// Class_FinalSalary is then set to 0.
		/// </summary>
		private void Handle_Clicked_2(object sender, EventArgs e)
		{
			Edu_ClassStuffRel stuff = (Edu_ClassStuffRel)(sender as Button).CommandParameter;
			var i = stuff.Stuff_Checked;
			stuff.Stuff_Checked= !i;
			
			// The item is found by ClassStuffRel_ID and written back at its index; when the
			// parameter is the list's own object, this leaves the list unchanged.
			var s = Stufflist.FirstOrDefault(x => x.ClassStuffRel_ID == stuff.ClassStuffRel_ID);
			if (s!=null)
			{
				var index = Stufflist.IndexOf(s);
				Stufflist[index] = stuff;
			}
			decimal sum = 0;
			foreach (Edu_ClassStuffRel item in Stufflist)
			{
				if (item.Stuff_Checked)
				{
					sum += item.ClassStuffRel_Price * item.StuffCount;
				}
			}
			clsModel.Stuffs_Price = sum;
			clsModel.Class_FinalSalary = 0;
		}
	}
}
