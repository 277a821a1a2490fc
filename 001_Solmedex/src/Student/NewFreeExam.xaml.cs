/*
 * Shows the free exams a student can register for in the current branch, one term at a time. On
 * first appearance, GetData checks the branch's registration window and, when the setting asks for
 * it, the student's debt. If either check fails, a red message panel appears and no terms load.
 * Otherwise the terms fill pickerTerm, and selecting the first one fires
 * pickerTerm_SelectedIndexChanged, which loads that term's exams through GetExams. Tapping a row
 * or its frame opens a session page for exams that have sessions, or the exam page for exams with
 * free capacity.
 */
using Solmedex.Helpers;
using Solmedex.Services;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Solmedex.Student
{
	public partial class NewFreeExam : ContentPage
	{
        /// <summary>
        /// True when the selected term returned no exams. It raises no change notification, so
        /// GetExams resets BindingContext to make bindings read it again.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        Por_FreeExamSetting ExamSetting { get; set; }
        
        /// <summary>
        /// Data loads only on the first appearance, so returning from a pushed exam page keeps the
        /// chosen term and list instead of reloading them.
        /// </summary>
        bool _firstAppearance = true;
        public NewFreeExam ()
		{
			InitializeComponent ();
		}

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    await GetData();
                }
                else
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        async Task GetData()
        {
            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiBase apiBase = new ApiBase();

                ExamSetting = await apiBase.SelectExamSettingAsync(Settings.Branch_ID);
                if (ExamSetting != null)
                {
                    //check time is avalable or not
                    if ((ExamSetting.FreeExamSetting_BeginDate > DateTime.Now)
                        || (ExamSetting.FreeExamSetting_EndDate < DateTime.Now))
                    {
                        lblMessage.Text = "زمان فعال بودن ثبت نام آزمون از " + GlobalFunctions.PersianDate(ExamSetting.FreeExamSetting_BeginDate) +
                            " ساعت " + ExamSetting.FreeExamSetting_BeginDate.ToString("HH:mm") +
                            " تا " + GlobalFunctions.PersianDate(ExamSetting.FreeExamSetting_EndDate) +
                            " ساعت " + ExamSetting.FreeExamSetting_EndDate.ToString("HH:mm") + " می باشد.";
                        pnlMessage.BackgroundColor = Color.FromHex("#ef9a9a");
                        pnlMessage.IsVisible = true;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        return;
                    }
                    //check exist debt for student
                    if (ExamSetting.FreeExamSetting_PreventDebtor)
                    {
                        ApiStudent apiStudent = new ApiStudent();
                        CustomerDebtDemand debt = await apiStudent.GetStudentDebtDemandAsync(Settings.Customer_ID, Settings.Branch_ID, Settings.AccessToken);

                        if (debt.Result > 0)
                        {
                            lblMessage.Text = "شما به علت داشتن بدهی قادر به ثبت نام نیستید. لطفا پس از پرداخت بدهی مجدد به این فرم مراجعه فرمایید";
                            pnlMessage.BackgroundColor = Color.FromHex("#ef9a9a");
                            pnlMessage.IsVisible = true;
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            return;
                        }
                    }
                }
                else
                {
                    // A missing setting shows the panel without changing its colour, unlike the
                    // two blocking cases, which turn it red.
                    lblMessage.Text = "تنظیمات ثبت نام آزمون  یافت نشد لطفا با شعبه تماس بگیرید";
                    pnlMessage.IsVisible = true;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    return;
                }

                List<Por_FreeExamTerm> terms = await apiBase.SelectAllExamTermAsync(Settings.Branch_ID);

                pickerTerm.ItemsSource = terms;
                // Setting SelectedIndex to 0 raises pickerTerm_SelectedIndexChanged, which starts
                // GetExams for the first term. An empty term list leaves the picker unselected,
                // and no exams load.
                if (terms.Count > 0)
                {
                    pickerTerm.SelectedIndex = 0;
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
        }

        private async void pickerTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pickerTerm.SelectedItem != null)
            {
                await GetExams();
            }
        }

        async Task GetExams()
        {
            try
            {
                
                // There is no InitLoadingPage call here, so this relies on the loading page
                // GetData initialized; the picker gets its terms only in GetData.
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                string tid = (pickerTerm.SelectedItem as Por_FreeExamTerm).FreeExamTerm_Term_Ref.ToString();

                ApiBase apiBase = new ApiBase();

                List<FreeExams> examList = await apiBase.SelectAllFreeExamsAsync(Settings.Branch_ID, tid);
                ExamsListView.ItemsSource = examList;
                // Example: a term with zero exams sets FooterIsVisible to true, and any exam in
                // the list sets it to false.
                FooterIsVisible = examList.Count == 0;

                // Assigning the same object again would not refresh bindings, so BindingContext is
                // cleared first and then reassigned. This makes every binding re-read
                // FooterIsVisible and the other page properties.
                BindingContext = null;
                BindingContext = this;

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
        }

        /// <summary>
        /// The list tap and the row frame's click follow the same rule. An exam with sessions opens
        /// FreeExamSessionPage whatever its capacity. An exam without sessions opens FreeExamPage
        /// only when CanSelect is true; otherwise a capacity-full toast is shown.
        /// </summary>
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            FreeExams selectedExam = e.Item as FreeExams;
            if (selectedExam.FreeExam_SessionCount != 0)
            {
                FreeExamSessionPage examSessionPage = new FreeExamSessionPage()
                {
                    _freeExam = selectedExam
                };
                await Navigation.PushAsync(examSessionPage);
            }
            else
            {
                if (!selectedExam.CanSelect)
                {
                    DependencyService.Get<IMessage>().ShortTime("ظرفیت تکمیل می باشد");
                    return;
                }
                FreeExamPage examPage = new FreeExamPage()
                {
                    BindingContext = selectedExam
                };
                await Navigation.PushAsync(examPage);
            }
        }

        private async void Handle_Clicked(object sender, EventArgs e)
        {
            // The exam comes from the clicked Frame's BindingContext, which is the row item the
            // frame belongs to, rather than from the list's selection.
            FreeExams selectedExam = ((sender as Frame).BindingContext as FreeExams);
            if (selectedExam.FreeExam_SessionCount != 0)
            {
                FreeExamSessionPage examSessionPage = new FreeExamSessionPage()
                {
                    _freeExam = selectedExam
                };
                await Navigation.PushAsync(examSessionPage);
            }
            else
            {
                if (!selectedExam.CanSelect)
                {
                    DependencyService.Get<IMessage>().ShortTime("ظرفیت تکمیل می باشد");
                    return;
                }
                FreeExamPage examPage = new FreeExamPage()
                {
                    BindingContext = selectedExam
                };
                await Navigation.PushAsync(examPage);
            }
        }
    }
}
