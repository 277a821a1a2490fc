/*
 * Shows a popup form for adding or editing one day-and-time slot of a teacher's timetable, and
 * tells the caller whether it was saved. Show sets the parent time ID and, when editing, sets the
 * existing detail as BindingContext; it then pushes the popup and awaits a TaskCompletionSource.
 * OnAppearing copies the detail into the picker and entries. The save button inserts when there is
 * no detail and updates otherwise, completing the task with true on success; the other button
 * closes the popup and completes it with false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
 public partial class NewTimeDetailPage : PopupPage
 {
        /// <summary>
        /// Seven fixed days with IDs 1 to 7; the chosen ID is what is stored in TeacherTimeDtl_Day.
        /// </summary>
        List<StaticPickerModel> DayList;
        /// <summary>
        /// Created by Show and completed by either button; it stays null if the page is pushed
        /// without Show, and then no caller waits.
        /// </summary>
        private TaskCompletionSource<bool> _tcs = null;
        /// <summary>
        /// Null means a new slot is being added; it is set only from a non-null BindingContext in
        /// OnAppearing.
        /// </summary>
        Edu_TeacherTimeDtl Detail = null;
        /// <summary>
        /// Parent timetable reference, used only for inserts.
        /// </summary>
        long TimeID=0;
    public NewTimeDetailPage()
        {
            InitializeComponent();
            DayList = new List<StaticPickerModel> {
            new StaticPickerModel(){ID=1,Name="شنبه"},
            new StaticPickerModel(){ID=2,Name="یکشنبه"},
            new StaticPickerModel(){ID=3,Name="دوشنبه"},
            new StaticPickerModel(){ID=4,Name="سه شنبه"},
            new StaticPickerModel(){ID=5,Name="چهارشنبه"},
            new StaticPickerModel(){ID=6,Name="پنجشنبه"},
            new StaticPickerModel(){ID=7,Name="جمعه"}
            };
            this.pickerDay.ItemsSource=DayList;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if(this.BindingContext!=null)
            {
                Detail=this.BindingContext as Edu_TeacherTimeDtl;
                // A stored day outside 1 to 7 leaves the picker unselected, so the user must pick
                // a day again before saving.
                var found = DayList.FindIndex(x=>x.ID==Detail.TeacherTimeDtl_Day);
                if(found>-1)
                {
                    this.pickerDay.SelectedItem = DayList[found];
                }
                this.entBeginTime.Text = Detail.TeacherTimeDtl_BeginTime;
                this.entEndTime.Text = Detail.TeacherTimeDtl_EndTime;
            }
        }
        /// <summary>
        /// Requires a day and non-empty begin and end texts; the times are sent as typed, with no
        /// format check here.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            if(this.pickerDay.SelectedIndex<0)
            {
                await DisplayAlert("خطا","لطفا روز را انتخاب نمایید","تایید");
                return;
            }
            if(string.IsNullOrEmpty(this.entBeginTime.Text) || string.IsNullOrEmpty(this.entEndTime.Text))
            {
                await DisplayAlert("خطا","لطفا ساعت ها را وارد نمایید","تایید");
                return;
            }
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiTeacher apiTeacher = new ApiTeacher();
                    if(Detail==null)
                    {
                        Edu_TeacherTimeDtl dtl = new Edu_TeacherTimeDtl
                        {
							TeacherTimeDtl_ID = 0,
							TeacherTimeDtl_BeginTime = this.entBeginTime.Text,
							TeacherTimeDtl_EndTime = this.entEndTime.Text,
							TeacherTimeDtl_Day = (this.pickerDay.SelectedItem as StaticPickerModel).ID,
							TeacherTimeDtl_TeacherTime_Ref=TimeID
						};
						HttpResponseMessage response = await apiTeacher.InsertTeacherTimeDtlAsync(dtl,Settings.AccessToken);
						DependencyService.Get<ILodingPageService>().HideLoadingPage();
						// An insert counts as successful by its HTTP status, while an update below
						// counts as successful only when the returned string is exactly "1".
						if (response.IsSuccessStatusCode)
						{
							await DisplayAlert("پیام", "بازه زمانی با موفقیت ثبت شد", "تایید");
							// The task is completed before the popup is popped so the awaiting
							// caller can continue; on failure the popup stays open so the user can
							// correct the input.
							_tcs?.SetResult(true);
                            await PopupNavigation.Instance.PopAsync();
						}
						else
						{
							var msg = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
							await DisplayAlert("خطا", msg, "تایید");

						}
					}
					else
					{
						// An update keeps the existing ID and parent reference; TimeID is not used
						// here.
						Edu_TeacherTimeDtl dtl = new Edu_TeacherTimeDtl
						{
							TeacherTimeDtl_ID = Detail.TeacherTimeDtl_ID,
							TeacherTimeDtl_BeginTime = this.entBeginTime.Text,
							TeacherTimeDtl_EndTime = this.entEndTime.Text,
							TeacherTimeDtl_Day = (this.pickerDay.SelectedItem as StaticPickerModel).ID,
							TeacherTimeDtl_TeacherTime_Ref = Detail.TeacherTimeDtl_TeacherTime_Ref
						};
						var response = await apiTeacher.UpdateTeacherTimeDtlAsync(dtl, Settings.AccessToken);
						DependencyService.Get<ILodingPageService>().HideLoadingPage();
						if (response == "1")
						{
							await DisplayAlert("پیام", "بازه زمانی با موفقیت ثبت شد", "تایید");
							_tcs?.SetResult(true);
                            await PopupNavigation.Instance.PopAsync();
						}
						else
						{
							await DisplayAlert("خطا", "متاسفانه بازه زمانی ثبت نشد", "تایید");
						}
					}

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
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است"+ex.Message);
                    }
            }

        }

        /// <summary>
        /// Closes without saving and resolves Show with false.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _tcs?.SetResult(false);
        }
         public async Task<bool> Show(Edu_TeacherTimeDtl detail,long timeId)
        {
            TimeID=timeId;
            if (detail != null)
            {
                this.BindingContext = detail;
            }
            _tcs = new TaskCompletionSource<bool>();
            await PopupNavigation.Instance.PushAsync(this);
            return await _tcs.Task;
        }

 }
}
