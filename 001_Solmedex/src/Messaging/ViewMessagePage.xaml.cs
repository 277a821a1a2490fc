/*
 * Shows one received message, loads its details, recipients and attachments the first time the
 * page appears, and lets the user download attachments, reply or delete. The page's BindingContext
 * must already hold a Pub_MessageUser, since every handler casts it and reads its IDs. Network
 * work goes through ApiUsers with Settings.AccessToken, behind a shared loading page. Attachment
 * downloads report status and progress through PropertyChanged on the download file; on completion
 * the page sends itself a "DownloadFinished" message, which the constructor's subscription turns
 * into an alert.
 */
using Plugin.DownloadManager;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Messaging
{
    public partial class ViewMessagePage : ContentPage
    {
        /// <summary>
        /// Holds the attachments fetched on first appearance; it stays null when the message has no
        /// files.
        /// </summary>
        List<Pub_MessageAttachment> attachList = null;
        public bool FooterIsVisible { get; private set; }
        public Pub_Message Message { get; set; }
        Pub_MessageUser pub_MessageUser;
        /// <summary>
        /// Cleared only after a connectivity check passes, so an offline first visit is retried on
        /// the next appearance.
        /// </summary>
        private bool _firstAppearance = true;
        public ViewMessagePage()
        {
            InitializeComponent();
            // The final argument restricts the subscription to messages sent by this page
            // instance, matching the Send call in the download handler.
            MessagingCenter.Subscribe<ViewMessagePage>(this, "DownloadFinished", sender =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert("پیام", "دانلود انجام شد", "تایید");
                });
            }, this);
        }

        private void BtnDownload_clicked(object sender, EventArgs e)
        {
            // Each download button lives in the attachment list template, so the file name comes
            // from its CommandParameter and the percent label from the same StackLayout.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
                return;
            }

            try
            {
                string fileName = (sender as Button).CommandParameter.ToString();
                Label lblPercent = ((sender as Button).Parent as StackLayout).FindByName<Label>("lblPercent");
                // An empty file name does nothing, and no error is shown.
                if (fileName != "")
                {
                    // The download URL is built as Web_URL + "/Files/" + fileName; for example
                    // "report.pdf" becomes Web_URL followed by "/Files/report.pdf".
                    Downloader downLoader = new Downloader(Settings.Web_URL + "/Files/" + fileName);
                    INotifyPropertyChanged downloadFileNotifiyProperty = downLoader.File;
                    // The handler is attached before StartDownloading so no early status or
                    // byte-count change is missed. It may not run on the UI thread, so every label
                    // change is posted to the main thread.
                    downloadFileNotifiyProperty.PropertyChanged += new PropertyChangedEventHandler(((sender1, e1) =>
                    {
                        var propertyEvent = e1.PropertyName;
                        if (propertyEvent == "Status")
                        {
                            switch ((sender1 as Plugin.DownloadManager.Abstractions.IDownloadFile).Status)
                            {
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.COMPLETED:
                                    Device.BeginInvokeOnMainThread(() => {
                                        lblPercent.IsVisible = false;
                                    });
                                   
                                    // Here "this" is the page, so the constructor's filtered
                                    // subscription receives it and shows the completion alert.
                                    MessagingCenter.Send(this, "DownloadFinished");
                                    break;
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.CANCELED:
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.FAILED:
                                    Device.BeginInvokeOnMainThread(() => {
                                        lblPercent.IsVisible = false;
                                    });
                                    break;
                                // Any non-final state, including paused, keeps the percent label
                                // visible.
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.INITIALIZED:
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.PAUSED:
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.PENDING:
                                case Plugin.DownloadManager.Abstractions.DownloadFileStatus.RUNNING:
                                    Device.BeginInvokeOnMainThread(() => {
                                        lblPercent.IsVisible = true;
                                    });
                                    break;
                            }
                        }
                        // Progress is recomputed whenever either byte count changes. The total > 0
                        // check skips updates while the expected size is unknown or zero, which
                        // avoids dividing by zero. For example, 512 of 2048 bytes gives
                        // 512/2048*100 = 25 and the label shows "(25%)".
                        if (propertyEvent == "TotalBytesWritten" || propertyEvent == "TotalBytesExpected")
                        {
                            Single total = (sender1 as Plugin.DownloadManager.Abstractions.IDownloadFile).TotalBytesExpected;
                            Single received = (sender1 as Plugin.DownloadManager.Abstractions.IDownloadFile).TotalBytesWritten;
                            if (total > 0)
                            {
                                double percentage = Math.Round(received / total * 100);
                                Device.BeginInvokeOnMainThread(() => {
                                    lblPercent.Text = "(" + percentage.ToString() + "%)";
                                });
                            }
                        }

                    }));
                    // Passing true lets the download run over mobile data as well as Wi-Fi.
                    downLoader.StartDownloading(true);
                }
            }
            catch (Exception ex)
            {
                // On failure the shared loading page is hidden and the exception text is appended
                // to a long error toast.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The message is loaded only once. Returning to this page later, for example back from
            // ReplyPage, does not reload or re-mark it.
            if (_firstAppearance == true)
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                    return;
                }
                _firstAppearance = false;

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                try
                {
                    ApiUsers apiUser = new ApiUsers();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    // The message is looked up by MessageUser_Message_Ref, the message reference
                    // held on the per-user record in BindingContext.
                    Message = await apiUser.SelectMessageAsync(((this.BindingContext as Pub_MessageUser).MessageUser_Message_Ref).ToString(), Settings.AccessToken);

                    //******Recipients
                    List<Pub_MessageRecipient> recipientList = await apiUser.SelectAllMessageRecipientsAsync(Message.Message_ID.ToString(), Settings.AccessToken);
                    // Each recipient name gets a separator prepended. Spaces and then separator
                    // characters are trimmed from both ends of the joined text, and an empty
                    // recipient list leaves an empty string.
                    string recList = "";
                    foreach (var item in recipientList)
                    {
                        recList += "٬ " + item.Recipient_FullName;
                    }
                    recList = recList.Trim(' ').Trim(('٬'));
                    //********Read Message
                    await apiUser.SetMessageReadAsync((this.BindingContext as Pub_MessageUser).MessageUser_ID.ToString(), "1", Settings.AccessToken);

                    //***Message Detail
                    (this.BindingContext as Pub_MessageUser).Message_Body = Message.Message_Body;
                    // Attachments are fetched only when the per-user record reports at least one
                    // file. FooterIsVisible is set false in that case and true otherwise.
                    if ((this.BindingContext as Pub_MessageUser).Message_FileCount > 0)
                    {
                        FooterIsVisible = false;
                        attachList = await apiUser.SelectMessageAttachmentsAsync((this.BindingContext as Pub_MessageUser).MessageUser_Message_Ref.ToString(), Settings.AccessToken);
                        AttachListView.ItemsSource = attachList;
                    }
                    else
                    {
                        FooterIsVisible = true;
                    }
                    pub_MessageUser = this.BindingContext as Pub_MessageUser;
                    pub_MessageUser.Message_AllRecipients = recList;
                    // Setting BindingContext to null and back to the same object makes every
                    // binding re-read its values, so the body and recipients written onto the
                    // model above appear on screen.
                    BindingContext = null;
                    BindingContext = pub_MessageUser;
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // An exception whose message contains "401" is treated as an expired session
                    // and sends the user to the Login page; any other error is shown as a toast.
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                    }
                }
            }
        }

        private async void BtnReply_Clicked(object sender, EventArgs e)
        {
            ReplyPage replyPage = new ReplyPage();
            // ReplyPage gets the same Pub_MessageUser instance, so it works on the message shown
            // here.
            replyPage.BindingContext = this.BindingContext as Pub_MessageUser;
            await Navigation.PushModalAsync(replyPage);
        }

        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
                return;
            }
            string msg = "آیا پیام حذف شود؟";
            string resMsg = "پیام حذف شد";
            // The confirmation and result texts depend on MessageUser_Trash, but the same
            // DeleteMessageUserAsync call is made in both cases.
            if (!(this.BindingContext as Pub_MessageUser).MessageUser_Trash)
            {
                msg = "آیا این پیام به حذف شده ها منتقل شود؟";
                resMsg = "پیام به حذف شده ها منتقل شد";
            }
            bool result = await DisplayAlert("اخطار", msg, "بله", "خیر");
            if (result == false)
                return;

            try
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiUsers apiUser = new ApiUsers();
                string id = (this.BindingContext as Pub_MessageUser).MessageUser_ID.ToString();
                string res = await apiUser.DeleteMessageUserAsync(id, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // The service returns "1" on success, and then the page closes after the alert;
                // any other response text is shown to the user as is.
                if (res == "1")
                {
                    await DisplayAlert("پیام", resMsg, "تایید");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("پیام", res, "تایید");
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
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است" + ex.Message);
                }
            }
        }
    }
}
