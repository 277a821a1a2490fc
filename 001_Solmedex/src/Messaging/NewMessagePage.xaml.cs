using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex.Messaging
{
    public partial class NewMessagePage : ContentPage
    {
        /// <summary>
        /// Attachments are told apart by file name only, so two files with the same name from
        /// different folders cannot both be added.
        /// </summary>
        private List<FileData> AttachList;
        private List<Recipient> RecipientList;

        public NewMessagePage()
        {
            InitializeComponent();
            AttachList = new List<FileData>();
            RecipientList = new List<Recipient>();
        }

        /// <summary>
        /// RoleKind picks the recipient picker: "1" chooses teachers, "2" chooses from classes, and
        /// any other kind cannot pick. The current list is passed in.
        /// </summary>
        private async void BtnRecipients_Clicked(object sender, EventArgs e)
        {
            List<Recipient> result;
            if (Settings.RoleKind == "1")
            {
                result = await new SelectTeacherPage(RecipientList, Navigation).Show();
            }
            else if (Settings.RoleKind == "2")
            {
                result = await new TeacherClassesPage(RecipientList, Navigation).Show();
            }
            else
            {
                DependencyService.Get<IMessage>().ShortTime("امکان انتخاب گیرنده برای شما وجود ندارد");
                return;
            }

            // A null result keeps the previous selection.
            if (result != null)
            {
                // Deduplicated by User_ID, keeping the first occurrence, e.g. a student reached
                // through two classes appears once.
                RecipientList = result.GroupBy(x => x.User_ID).Select(x => x.First()).ToList();
                // Names are joined with the Arabic comma-like separator "٬".
                lblRecipients.Text = string.Join("٬ ", RecipientList.Select(x => x.Full_Name));
            }
        }

        private async void BtnAddAttachment_Clicked(object sender, EventArgs e)
        {
            try
            {
                FileData fileData = await CrossFilePicker.Current.PickFile(GlobalFunctions.AllowedMessageFileExtension);
                if (fileData != null)
                {
                    // The duplicate check compares file names only.
                    FileData tmp = AttachList.FirstOrDefault<FileData>(x => x.FileName == fileData.FileName);
                    if (tmp == null)
                    {
                        AttachList.Add(fileData);
                        AttachListView.ItemsSource = null;
                        AttachListView.ItemsSource = AttachList;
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
            string filename = (sender as Button).CommandParameter.ToString();
            FileData tmp = AttachList.FirstOrDefault<FileData>(x => x.FileName == filename);
            if (tmp != null)
            {
                AttachList.Remove(tmp);
                AttachListView.ItemsSource = null;
                AttachListView.ItemsSource = AttachList;
            }
        }

        /// <summary>
        /// Order matters: message row, then each attachment (upload, file row, link row), then one
        /// MessageUser row per recipient. Recipients are written only after every attachment is
        /// linked.
        /// </summary>
        private async void BtnSend_Clicked(object sender, EventArgs e)
        {
            if (RecipientList.Count == 0)
            {
                await DisplayAlert("خطا", "گیرنده پیام را انتخاب نمایید", "تایید");
                return;
            }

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

                    // Message_ID 0 lets the server assign the ID, which comes back in the response
                    // body.
                    Pub_Message message = new Pub_Message
                    {
                        Message_ID = 0,
                        Message_Body = entBody.Text,
                        Message_Company_Ref = long.Parse(Settings.Company_ID),
                        Message_Date = DateTime.Now,
                        Message_Subject = entSubject.Text,
                        Message_UserID = Guid.Parse(Settings.User_ID)
                    };

                    HttpResponseMessage resMessage = await apiUsers.InsertMessageAsync(message, "0", Settings.AccessToken);
                    if (resMessage.IsSuccessStatusCode)
                    {
                        string msgID = resMessage.Content.ReadAsStringAsync().Result;
                        // The ID arrives as a quoted JSON string, e.g. "\"123\"" becomes 123 after
                        // removing backslashes and surrounding quotes.
                        msgID = msgID.Replace("\\", "").Trim(new Char[] { '"' });

                        int count = 0;
                        foreach (FileData file in AttachList)
                        {
                            string filename = await apiBase.UploadFile(file, Settings.AccessToken);
                            // An empty upload result skips the file without counting it, so the
                            // check below fails the send.
                            if (!string.IsNullOrEmpty(filename))
                            {
                                Pub_MessageFile pub_MessageFile = new Pub_MessageFile
                                {
                                    MessageFile_Company_Ref = long.Parse(Settings.Company_ID),
                                    MessageFile_FileName = filename,
                                    MessageFile_Size = file.DataArray.Length
                                };

                                HttpResponseMessage resFile = await apiUsers.InsertMessageFileAsync(pub_MessageFile, Settings.AccessToken);
                                if (resFile.IsSuccessStatusCode)
                                {
                                    string fileID = resFile.Content.ReadAsStringAsync().Result;
                                    fileID = fileID.Replace("\\", "").Trim(new Char[] { '"' });
                                    Pub_MessageAttachment pub_MessageAttachment = new Pub_MessageAttachment
                                    {
                                        MessageAttachment_MessageFile_Ref = long.Parse(fileID),
                                        MessageAttachment_Messgae_Ref = long.Parse(msgID)
                                    };
                                    HttpResponseMessage resAttach = await apiUsers.InsertMessageAttachmentAsync(pub_MessageAttachment, Settings.AccessToken);
                                    if (resAttach.IsSuccessStatusCode)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }

                        // Every attachment must be linked before any recipient row is written.
                        if (count != AttachList.Count)
                        {
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            await DisplayAlert("پیام", "متاسفانه پیام شما ارسال نشد", "تایید");
                            return;
                        }

                        bool sent = true;
                        // One failed recipient does not stop the loop. The rest still get rows,
                        // the send is reported as failed and the page stays open.
                        foreach (Recipient recipient in RecipientList)
                        {
                            Pub_MessageUser messageUser = new Pub_MessageUser
                            {
                                MessageUser_Company_Ref = long.Parse(Settings.Company_ID),
                                MessageUser_Folder = 1,
                                MessageUser_IsRead = false,
                                MessageUser_Message_Ref = long.Parse(msgID),
                                MessageUser_UserID = recipient.User_ID,
                                MessageUser_ReplyTo = null
                            };

                            HttpResponseMessage resMessageUser = await apiUsers.InsertMessageUserAsync(messageUser, Settings.AccessToken);
                            if (!resMessageUser.IsSuccessStatusCode)
                            {
                                sent = false;
                            }
                        }

                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        if (sent)
                        {
                            await DisplayAlert("پیام", "پیام شما ارسال شد", "تایید");
                            // The page closes only when every recipient row succeeded.
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await DisplayAlert("پیام", "متاسفانه پیام شما ارسال نشد", "تایید");
                        }
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await DisplayAlert("پیام", "متاسفانه پیام شما ارسال نشد", "تایید");
                    }
                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // A 401 is detected from the exception text.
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
            else
            {
                DependencyService.Get<IMessage>().ShortTime("اینترنت شما قطع است");
            }
        }
    }
}
