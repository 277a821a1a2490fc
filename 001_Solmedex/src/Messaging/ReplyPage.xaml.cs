/*
 * Lets the user compose a reply to a message bound as a Pub_MessageUser and send it with optional
 * file attachments. On the first appearance with internet, the subject gets a reply prefix and the
 * context is rebound so the fields show it. Picked files go into AttachList, which feeds
 * ReplyListView, and can be removed by file name. Sending inserts the message, then uploads and
 * links each attachment. Only when every attachment is linked does it insert the message-user
 * record addressed to the original sender and close the modal.
 */
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Messaging
{
    public partial class ReplyPage : ContentPage
    {
        /// <summary>
        /// Files picked for this reply, kept unique by file name; the delete handler also finds
        /// entries by file name.
        /// </summary>
        private List<FileData> AttachList;
        /// <summary>
        /// Restricts the setup in OnAppearing to one run, because OnAppearing can fire more than
        /// once for a page instance and would otherwise prepend the subject prefix again.
        /// </summary>
        private bool _firstAppearance = true;
        /// <summary>
        /// Message being replied to, taken from BindingContext in OnAppearing and rebound after its
        /// subject is changed.
        /// </summary>
        private Pub_MessageUser pub_MessageUser;
        /// <summary>
        /// Set to hidden when the original message has files (Message_FileCount &gt; 0) and shown
        /// otherwise; only OnAppearing sets it.
        /// </summary>
        public bool FooterIsVisible { get; private set; }
        public Pub_Message Message { get; set; }

        public ReplyPage()
        {
            InitializeComponent();
            AttachList = new List<FileData>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (_firstAppearance)
            {
                _firstAppearance = false;
                var current = Connectivity.NetworkAccess;
                if (current == NetworkAccess.Internet)
                {
                    // The overlay page is registered before the Show and Hide calls that follow
                    // use it.
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    try
                    {
                        ApiUsers apiUsers = new ApiUsers();
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                        // The caller must set BindingContext to a Pub_MessageUser before the page
                        // appears; otherwise the cast gives null, the dereference throws, and the
                        // catch below reports it. For example, a file count of 2 hides the footer.
                        if ((BindingContext as Pub_MessageUser).Message_FileCount>0)
                        {
                            FooterIsVisible = false;
                        }
                        else
                        {
                            FooterIsVisible = true;
                        }

                        pub_MessageUser = (BindingContext as Pub_MessageUser);
                        // Prepended once per page, since this block is guarded by
                        // _firstAppearance.
                        pub_MessageUser.Message_Subject = "پاسخ:" + pub_MessageUser.Message_Subject;
                        // Assigning the same instance again would not refresh the bindings, so the
                        // context is cleared first to make the fields re-read the changed subject.
                        BindingContext =  null;
                        BindingContext = pub_MessageUser;
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    }
                    catch(Exception ex)
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        // Errors whose text contains 401 close the overlay with no message; any
                        // other error shows a long toast with the exception text appended.
                        if (ex.Message.Contains("401"))
                        {
                        }

                        else
                            DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است"
                                + ex.Message);
                    }
                }
                else
                {
                    // The setup is not retried when the page appears again, because
                    // _firstAppearance is already false.
                    string messsge = "اینترنت شما قطع است";
                    DependencyService.Get<IMessage>().ShortTime(messsge);
                }
            }
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Closes the modal without sending; the picked attachments are dropped with the page.
            await Navigation.PopModalAsync();


        }

        private async void BtnAddAttachment_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The picker only offers the extensions listed in GlobalFunctions; a null result
                // means no file was chosen and is ignored.
                FileData fileData = await CrossFilePicker.Current.PickFile(GlobalFunctions.AllowedMessageFileExtension);
                if (fileData != null)
                {
                    // Duplicates are detected by file name only, so two files with the same name
                    // from different folders count as one.
                    FileData tmp = AttachList.FirstOrDefault<FileData>(x => x.FileName == fileData.FileName);
                    if (tmp == null)
                    {
                        AttachList.Add(fileData);

                        // List<T> raises no change notifications, so ItemsSource is cleared and
                        // set again to make the view redraw.
                        ReplyListView.ItemsSource = null;
                        ReplyListView.ItemsSource = AttachList;
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortTime("فایل قبلا انتخاب شده است");
                    }

                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortTime("خطا در انتخاب فایل رخ داده است");
            }
        }

        private void BtnDelAttachment_Clicked(object sender, EventArgs e)
        {
            // With an empty list there is nothing to remove.
            if (AttachList.Count > 0)
            {
                // The button's CommandParameter is matched against FileName, so it must hold the
                // attachment's file name.
                string filename = (sender as Button).CommandParameter.ToString();
                FileData tmp = AttachList.FirstOrDefault<FileData>(x => x.FileName == filename);

                if (tmp != null)
                {
                    AttachList.Remove(tmp);
                    ReplyListView.ItemsSource = null;
                    ReplyListView.ItemsSource = AttachList;
                }
            }

        }

        private async void BtnSend_Clicked(object sender, EventArgs e)
        {

            // Both fields are checked before any network work starts.
            if (string.IsNullOrEmpty(entSubject.Text))
            {
                await DisplayAlert("خطا", "موضوع پیام را وارد نمایید", "تایید");
                return;
            }

            if (string.IsNullOrEmpty(entBody.Text))
            {
                await DisplayAlert("خطا", "متن پیام را وارد نمایید", "تایید");
                return;
            }



            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());


                try
                {

                    ApiUsers apiUsers = new ApiUsers();
                    ApiBase apiBase = new ApiBase();
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();


                    // ID 0 marks a new record; Parse throws if the stored company or user ID is
                    // malformed, and the catch below reports that.
                    Pub_Message message = new Pub_Message
                    {
                        Message_ID = 0,
                        Message_Body = entBody.Text,
                        Message_Company_Ref = long.Parse(Solmedex.Helpers.Settings.Company_ID),
                        Message_Date = DateTime.Now,
                        Message_Subject = entSubject.Text,
                        Message_UserID = Guid.Parse(Solmedex.Helpers.Settings.User_ID)
                    };


                    HttpResponseMessage resMessage = await apiUsers.InsertMessageAsync(message, "0", Settings.AccessToken);
                    if (resMessage.IsSuccessStatusCode)
                    {
                        // The body carries the new message ID as a JSON string; the backslashes
                        // and quotes are stripped so long.Parse can read it. For example, a body
                        // of "57" in quotes becomes 57.
                        string msgID = resMessage.Content.ReadAsStringAsync().Result;
                        msgID = msgID.Replace("\\", "").Trim(new Char[] { '"' });

                        // Counts only the attachments that passed all three steps: upload, file
                        // record and attachment link.
                        int count = 0;
                        foreach (FileData file in AttachList)
                        {

                            // An empty returned name means the upload failed; that file is skipped
                            // and not counted.
                            string filename = await apiBase.UploadFile(file, Settings.AccessToken);

                            if (!string.IsNullOrEmpty(filename))
                            {
                                //Ok File Uploaded
                                //Insert MessageFile

                                Pub_MessageFile pub_MessageFile = new Pub_MessageFile
                                {
                                    MessageFile_Company_Ref = long.Parse(Solmedex.Helpers.Settings.Company_ID),
                                    MessageFile_FileName = filename,
                                    MessageFile_Size = file.DataArray.Length
                                };

                                //InsertMessage File;
                                HttpResponseMessage resFile =
                                   await apiUsers.InsertMessageFileAsync(pub_MessageFile, Settings.AccessToken);

                                // The file ID is cleaned the same way as the message ID before it
                                // is parsed.
                                if (resFile.IsSuccessStatusCode)
                                {
                                    string fileID = resFile.Content.ReadAsStringAsync().Result;
                                    fileID = fileID.Replace("\\", "").Trim(new Char[] { '"' });
                                    //MessageAttachment
                                    Pub_MessageAttachment pub_MessageAttachment = new Pub_MessageAttachment
                                    {
                                        MessageAttachment_MessageFile_Ref = long.Parse(fileID),
                                        MessageAttachment_Messgae_Ref = long.Parse(msgID)
                                    };

                                    HttpResponseMessage resAttach =
                                        await apiUsers.InsertMessageAttachmentAsync(pub_MessageAttachment, Settings.AccessToken);
                                    if (resAttach.IsSuccessStatusCode)
                                    {
                                        count++;
                                    }


                                }
                            }

                        }

                        // If any attachment failed, the send stops before the recipient record is
                        // written, so the message is never delivered, although the message and any
                        // files already linked stay stored. With 3 files and 2 linked, 2 ≠ 3
                        // fails; with no files, 0 = 0 continues.
                        if (count != AttachList.Count)
                        {
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            await DisplayAlert("پیام", "متاسفانه پیام شما ارسال نشد", "تایید");
                            return;
                        }

                        // Goes into folder 1 as unread for the user ID of the message being
                        // replied to. That user ID is read from the rebound context.
                        Pub_MessageUser messageUser = new Pub_MessageUser
                        {
                            MessageUser_Company_Ref = long.Parse(Solmedex.Helpers.Settings.Company_ID),
                            MessageUser_Folder = 1,
                            MessageUser_IsRead = false,
                            MessageUser_Message_Ref = long.Parse(msgID),
                            MessageUser_UserID = (BindingContext as Pub_MessageUser).Message_UserID,
                            MessageUser_ReplyTo = null


                        };


                        HttpResponseMessage resMessageUser =
                            await apiUsers.InsertMessageUserAsync(messageUser, Settings.AccessToken);


                        // The overlay is hidden before the result alert so the alert is not
                        // covered.
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        if (resMessageUser.IsSuccessStatusCode)
                        {
                            await DisplayAlert("پیام", "پیام شما ارسال شد", "تایید");
                            // The modal closes only on full success; on failure the page stays
                            // open with its inputs.
                            await Navigation.PopModalAsync();
                        }

                        else
                        {
                            await DisplayAlert("پیام", "متاسفانه پیام شما ارسال نشد", "تایید");

                        }
                    }
                    else
                    {
                        await DisplayAlert("پیام", "متاسفانه پیام شما ارسال نشد", "تایید");
                    }



                    // Also covers the branch where the message insert itself was rejected, which
                    // did not hide the overlay earlier.
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (ex.Message.Contains("401"))
                    {
                    }

                    else
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است"
                            + ex.Message);
                }
            }
            else
            {
                // Nothing is sent and the inputs stay as they are.
                string messsge = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(messsge);
            }

        }
    }
}
