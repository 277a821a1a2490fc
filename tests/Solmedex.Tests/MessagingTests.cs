/*
 * Drives the app's messaging screens end to end as the seeded student and teacher. Each test logs
 * in through Messages, sends scripted UI commands through Do, and checks both the screen text Do
 * returns and the rows held in Store. Twenty adds extra messages for paging, Row finds one user's
 * copy of a message, and RunJobs runs background jobs and waits for a notification. The tests rely
 * on the seeded message ids 1 to 4 from the class comment, so a change to the seed data moves
 * their counts and badges.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Firebase.JobDispatcher;
using Plugin.Settings;
using Solmedex.Model.Tables;
using Xamarin.Forms.Internals;
using Xunit;

namespace Solmedex.Tests
{
    // Seed messages. Student (user ...01): inbox 3 "یادآوری شهریه" from the admin and 1 "تکلیف جلسه ششم" from the teacher
    // with homework-6.txt (both unread), sent 2 to the teacher, trash 4. Teacher (user ...02): inbox 5 and 2 (unread), sent 1.
    public class MessagingTests : AppTest
    {
        /// <summary>
        /// The seeded user ids. Tests match message owners and Pub_MessageUser holder rows against
        /// them.
        /// </summary>
        static readonly Guid Student = Guid.Parse("a0000000-0000-0000-0000-000000000001");
        static readonly Guid Teacher = Guid.Parse("a0000000-0000-0000-0000-000000000002");

        /// <summary>
        /// Logs in, then opens the messages screen and returns the screen text from that tap, so
        /// the caller can check the inbox tab and list without another Do.
        /// </summary>
        string Messages(string code, string password)
        {
            Login(code, password);
            return Do("tap btnMessages");
        }

        // Twenty messages of today in the student's inbox (1, from the teacher, every other one read), sent folder (2) or trash (3).
        void Twenty(string subject, int folder)
        {
            // Message i is dated today plus i minutes, so a higher i is newer. Newest-first lists
            // therefore start at subject 20 and count down.
            for (int i = 1; i <= 20; i++)
            {
                // When seeding the sent folder (2), the student is the author. For the inbox and
                // trash, the teacher wrote the message and the student only holds a copy.
                var m = Store.Add(new Pub_Message { Message_Company_Ref = 1, Message_UserID = folder == 2 ? Student : Teacher, Message_Subject = subject + i, Message_Body = "متن", Message_Date = DateTime.Today.AddMinutes(i) });
                // Only the student's holder row is added. Folder 2 maps to the sent folder, and
                // folders 1 and 3 both map to folder 1, with folder 3 flagged as trash instead.
                // Even i are read, so ten of the twenty count as unread.
                Store.Add(new Pub_MessageUser { MessageUser_Company_Ref = 1, MessageUser_Message_Ref = m.Message_ID, MessageUser_UserID = Student, MessageUser_Folder = (byte)(folder == 2 ? 2 : 1), MessageUser_Trash = folder == 3, MessageUser_IsRead = i % 2 == 0 });
            }
        }

        /// <summary>
        /// Returns null when the user holds no copy, which tests use to show a copy was deleted or
        /// never delivered. SingleOrDefault throws if the pair has two rows.
        /// </summary>
        Pub_MessageUser Row(long message, Guid user) => Store.L<Pub_MessageUser>().SingleOrDefault(x => x.MessageUser_Message_Ref == message && x.MessageUser_UserID == user);

        // The phone runs the scheduled jobs; the job's work goes on in the background, so the screen is read again until
        // the notification shows or a while has passed.
        string RunJobs()
        {
            // The jobs' work continues in the background, so the screen is polled below rather
            // than read once.
            FirebaseJobDispatcher.RunJobsNow();
            var screen = Do("show");
            // At most 40 re-reads with 25 ms sleeps, about one second. Tests that expect no
            // notification always wait out the whole loop.
            for (int i = 0; i < 40 && !screen.Contains("notification:"); i++)
            {
                Thread.Sleep(25);
                screen = Do("show");
            }
            return screen;
        }

        [Fact]
        public void AnOpenedMessageIsReadAndTheInboxBadgeFollows()
        {
            // The seed holds two unread inbox messages, so the inbox badge starts at 2 and the
            // list has 2 items.
            var screen = Messages("0012345678", "1234");
            Assert.Contains("tabs: 1 دریافتی (2)* | 2 ارسالی | 3 حذف شده ها", screen);
            Assert.Contains("2 MsgListView ListView: 2 items", screen);
            Assert.Matches("2\\. رضا کریمی \\| تکلیف جلسه ششم \\| [0-9/: ]+ \\| پیوست دارد \\| btnDelete", screen);

            // Opening item 2, the teacher's homework message, also marks the student's holder row
            // for message 1 as read in the store.
            screen = Do("item MsgListView 2");
            Assert.Contains("ViewMessagePage \"مشاهده پیام\"", screen);
            Assert.Contains("Label: فرستنده: رضا کریمی", screen);
            Assert.Contains("Label: تمرین های پیوست را تا جلسه بعد انجام دهید.", screen);
            // 86 bytes is the size of the seeded homework file as the attachment list shows it.
            Assert.Contains("1. homework-6.txt | 86 بایت | btnDownload[دریافت]", screen);
            Assert.True(Row(1, Student).MessageUser_IsRead);

            // Back in the inbox, the badge drops from 2 to 1 and only the opened line gains the
            // read marker. Message 3 stays unread both on screen and in the store.
            screen = Do("back");
            Assert.Contains("tabs: 1 دریافتی (1)*", screen);
            Assert.Matches("2\\. رضا کریمی \\| تکلیف جلسه ششم \\| [0-9/: ]+ \\| پیوست دارد \\| خوانده شده \\| btnDelete", screen);
            Assert.DoesNotContain("خوانده شده", screen.Split('\n').Single(l => l.Contains("یادآوری شهریه")));
            Assert.False(Row(3, Student).MessageUser_IsRead);
        }

        [Fact]
        public void ATeacherWritesToStudentsOfAClassWhoFindItUnreadThenRead()
        {
            // The teacher picks term 2 and class 1, which opens the student picker with four
            // students.
            Messages("0023456789", "2345");
            Do("tap btnNewMsg");
            var screen = Do("tap btnRecipients");
            Assert.Contains("TeacherClassesPage \"انتخاب کلاس\"", screen);
            screen = Do("pick pickerTerm 2");
            Assert.Contains("1. 1 | Starter", screen);
            screen = Do("item ClassesListView 1");
            Assert.Contains("modal: SelectStudentPage", screen);
            Assert.Contains("4 items", screen);
            // Select all toggles, so the first tap checks every student and the second clears them
            // all again.
            Assert.Contains("«on» | پریسا نوری", Do("tap btnSelectAll"));
            Assert.DoesNotContain("«on»", Do("tap btnSelectAll"));
            // Checking rows 1 and 3 picks exactly those two students; row 2 stays off.
            Do("cell ClassesListView 1 btnCheck");
            screen = Do("cell ClassesListView 3 btnCheck");
            Assert.Contains("1. «on» | سارا احمدی | Starter", screen);
            Assert.Contains("2. «off» | ندا جعفری | Starter", screen);
            screen = Do("tap btnOK");
            Assert.Contains("lblRecipients Label: سارا احمدی٬ حمید رضایی", screen);
            Do("type entSubject جلسه بعد");
            Do("type entBody جلسه بعد آزمونک داریم");
            Do("tap btnAddAttachment");
            // Uploads a fresh file whose content, 14 characters, is checked on the student's side.
            Assert.Contains("1. words.txt | btnDelAttachment[حذف]", Do("file " + NewFile("words.txt", "lesson 7 words")));
            Assert.Contains("alert \"پیام\": پیام شما ارسال شد", Do("tap btnSend"));
            Do("answer تایید");

            var message = Store.L<Pub_Message>().Single(m => m.Message_Subject == "جلسه بعد");
            // Owner, body and file count are compared as one tuple, so any mismatch fails the
            // whole assert.
            Assert.Equal((Teacher, "جلسه بعد آزمونک داریم", 1), (message.Message_UserID, message.Message_Body, message.Message_FileCount));
            var holders = Store.L<Pub_MessageUser>().Where(x => x.MessageUser_Message_Ref == message.Message_ID).OrderBy(x => x.MessageUser_ID).ToList();
            // Ordered by id, the sender's own copy in the sent folder (2) comes first, followed by
            // the two recipients' inbox copies (1). The first recipient copy belongs to the
            // student.
            Assert.Equal(new byte[] { 2, 1, 1 }, holders.Select(x => x.MessageUser_Folder));
            Assert.Equal(Student, holders[1].MessageUser_UserID);
            // Follows the message's single attachment link to its file row. The property name is
            // used as it is spelled.
            var file = Store.L<Pub_MessageFile>().Single(f => f.MessageFile_ID == Store.L<Pub_MessageAttachment>().Single(a => a.MessageAttachment_Messgae_Ref == message.Message_ID).MessageAttachment_MessageFile_Ref);
            // The uploaded content lives under FilesDir with the stored file name, which the
            // student's view shows in place of the local name.
            Assert.Equal("lesson 7 words", File.ReadAllText(Path.Combine(Store.FilesDir, file.MessageFile_FileName)));
            screen = Do("tab 2");
            // The sent badge is 2: the seeded message 2 plus the new one.
            Assert.Contains("2 ارسالی (2)*", screen);
            Assert.Matches("گیرندگان: +سارا احمدی٬ حمید رضایی", Do("item MsgListView 1"));

            Phone.Reset();
            screen = Messages("0012345678", "1234");
            // The student now has three unread messages: the two seeded ones plus the new one,
            // which is listed first because it is newest.
            Assert.Contains("1 دریافتی (3)*", screen);
            Assert.Matches("1\\. رضا کریمی \\| جلسه بعد \\| [0-9/: ]+ \\| پیوست دارد \\| btnDelete", screen);
            // 14 bytes is the length of the uploaded text.
            Assert.Contains("1. " + file.MessageFile_FileName + " | 14 بایت", Do("item MsgListView 1"));

            // without the network the class's student list stays empty and picks no one
            Phone.Reset();
            Messages("0023456789", "2345");
            Do("tap btnNewMsg");
            Do("tap btnRecipients");
            Do("pick pickerTerm 2");
            // Going offline after choosing the term but before opening the class makes only the
            // student-list request fail.
            Offline();
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Do("item ClassesListView 1"));
            Do("tap btnSelectAll");
            screen = Do("tap btnOK");
            Assert.Contains("lblRecipients Label\n", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void AStudentWritesToTheTeacherOfTheirClassesOnceAllIsFilledIn()
        {
            Messages("0012345678", "1234");
            Do("tap btnNewMsg");
            // Send checks the recipient first, then the subject, then the body, each reported in
            // its own error alert.
            Assert.Contains("alert \"خطا\": گیرنده پیام را انتخاب نمایید", Do("tap btnSend"));
            Do("answer تایید");
            var screen = Do("tap btnRecipients");
            Assert.Contains("modal: SelectTeacherPage \"انتخاب استاد\"", screen);
            // The teacher picker lists three rows for the student's classes.
            Assert.Contains("3 items", screen);
            Do("cell ClassesListView 1 btnCheck");
            Assert.Contains("3. «on» | رضا کریمی | Elementary", Do("cell ClassesListView 3 btnCheck"));
            // Two checked rows end in a single recipient name, and the store later confirms only
            // the teacher received a copy.
            Assert.Contains("lblRecipients Label: رضا کریمی\n", Do("tap btnOK"));
            Assert.Contains("alert \"خطا\": موضوع پیام را وارد نمایید", Do("tap btnSend"));
            Do("answer تایید");
            Do("type entSubject غیبت");
            Assert.Contains("alert \"خطا\": متن پیام را وارد نمایید", Do("tap btnSend"));
            Do("answer تایید");
            Do("type entBody جلسه بعد غایب هستم");
            Do("tap btnAddAttachment");
            Do("file " + NewFile("empty.txt", ""));
            // An empty attachment makes the send fail. The message row is still written, but the
            // teacher gets no copy, which the Null check below confirms.
            Assert.Contains("alert \"پیام\": متاسفانه پیام شما ارسال نشد", Do("tap btnSend"));
            Do("answer تایید");
            // Single holds here because only the failed attempt exists so far. After the resend
            // there are two such rows, so Last picks the newer one.
            Assert.Null(Row(Store.L<Pub_Message>().Single(m => m.Message_Subject == "غیبت").Message_ID, Teacher));
            Do("cell AttachListView 1 btnDelAttachment");
            Do("tap btnSend");
            screen = Do("answer تایید");
            Assert.Contains("InboxPage", screen);

            var message = Store.L<Pub_Message>().Last(m => m.Message_Subject == "غیبت");
            // In store order, the student's own sent copy comes before the teacher's inbox copy.
            Assert.Equal(new[] { Student, Teacher }, Store.L<Pub_MessageUser>().Where(x => x.MessageUser_Message_Ref == message.Message_ID).Select(x => x.MessageUser_UserID.Value));
            Assert.Contains("1. رضا کریمی | غیبت", Do("tab 2"));

            // without the network the teacher list stays empty and picks no one
            Do("tab 1");
            Do("tap btnNewMsg");
            Offline();
            // Offline, the recipients page shows an error toast. Select all and OK then leave the
            // recipient label empty without a crash.
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Do("tap btnRecipients"));
            Do("tap btnSelectAll");
            screen = Do("tap btnOK");
            Assert.Contains("lblRecipients Label\n", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void AReplyGoesToTheSenderWithItsFile()
        {
            Messages("0012345678", "1234");
            Do("item MsgListView 2");
            var screen = Do("tap btnReply");
            Assert.Contains("modal: ReplyPage \"پاسخ\"", screen);
            Assert.Contains("Label: گیرنده: رضا کریمی", screen);
            // The reply subject is prefilled as a prefix joined to the original subject, and the
            // recipient is the original sender.
            Assert.Contains("entSubject Entry: پاسخ:تکلیف جلسه ششم", screen);
            Do("type entBody تمرین ها انجام شد");
            Do("tap btnAddAttachment");
            Do("file " + NewFile("empty.txt", ""));
            var path = NewFile("answers.txt", "page 42: a b c");
            Do("tap btnAddAttachment");
            Do("file " + path);
            Do("tap btnAddAttachment");
            // Choosing the same path a second time is refused with a toast, so the list holds the
            // empty file and the answers file, not three.
            screen = Do("file " + path);
            Assert.Contains("toast: فایل قبلا انتخاب شده است", screen);
            Assert.Contains("ReplyListView ListView: 2 items", screen);
            // the empty file is refused by the server: the reply does not go without it
            Assert.Contains("alert \"پیام\": متاسفانه پیام شما ارسال نشد", Do("tap btnSend"));
            Do("answer تایید");
            Assert.Null(Row(Store.L<Pub_Message>().Single(m => m.Message_Subject == "پاسخ:تکلیف جلسه ششم").Message_ID, Teacher));
            // Deleting row 1 removes the empty file and leaves only the answers file.
            Assert.Contains("ReplyListView ListView: 1 items", Do("cell ReplyListView 1 btnDelAttachment"));
            Assert.Contains("alert \"پیام\": پیام شما ارسال شد", Do("tap btnSend"));
            Assert.Contains("ViewMessagePage", Do("answer تایید"));

            var reply = Store.L<Pub_Message>().Last(m => m.Message_Subject == "پاسخ:تکلیف جلسه ششم");
            Assert.Equal((Student, "تمرین ها انجام شد", 1), (reply.Message_UserID, reply.Message_Body, reply.Message_FileCount));
            // The reply lands in the teacher's inbox (1) and in the student's sent folder (2).
            Assert.Equal(1, Row(reply.Message_ID, Teacher).MessageUser_Folder);
            Assert.Equal(2, Row(reply.Message_ID, Student).MessageUser_Folder);
        }

        [Fact]
        public void DeletingMovesToTheTrashAndFromTheTrashDeletesForGood()
        {
            Messages("0012345678", "1234");
            // The seeded trash holds message 4, so the trash badge starts at 1.
            Assert.Contains("3 حذف شده ها (1)*", Do("tab 3"));
            Do("tab 1");
            Do("cell MsgListView 1 btnDelete");
            // Answering no to the confirmation leaves both inbox messages in place.
            Assert.Contains("2 items", Do("answer خیر"));
            Assert.Contains("alert \"اخطار\": آیا این پیام به حذف شده ها منتقل شود؟", Do("cell MsgListView 1 btnDelete"));
            var screen = Do("answer بله");
            // Moving message 3 to the trash lowers the inbox to one unread message and raises the
            // trash to 2. Message 3 keeps its holder row, now flagged as trash.
            Assert.Contains("tabs: 1 دریافتی (1)* | 2 ارسالی | 3 حذف شده ها (2)", screen);
            Assert.Contains("1 items", screen);
            Assert.True(Row(3, Student).MessageUser_Trash);

            screen = Do("tab 3");
            Assert.Contains("1. علی محمدی | یادآوری شهریه", screen);
            Assert.Contains("2. علی محمدی | تعطیلی آموزشگاه", screen);
            // Deleting from the trash uses a different prompt and removes the row for good.
            Assert.Contains("alert \"اخطار\": آیا این پیام حذف شود؟", Do("cell MsgListView 2 btnDelete"));
            screen = Do("answer بله");
            Assert.Contains("3 حذف شده ها (1)*", screen);
            // Deletion is per user: the student's copy of message 4 is gone, while another
            // holder's copy remains.
            Assert.Null(Row(4, Student));
            Assert.NotNull(Row(4, Guid.Parse("a0000000-0000-0000-0000-000000000004")));

            Do("item MsgListView 1");
            // Deleting from the message view of a trashed message removes the student's row for
            // message 3 and empties the trash.
            Assert.Contains("alert \"اخطار\": آیا پیام حذف شود؟", Do("tap btnDelete"));
            Assert.Contains("alert \"پیام\": پیام حذف شد", Do("answer بله"));
            screen = Do("answer تایید");
            Assert.Contains("3 حذف شده ها (0)*", screen);
            Assert.Contains("پیامی وجود ندارد", screen);
            Assert.Null(Row(3, Student));

            screen = Do("tab 2");
            Assert.Contains("2 ارسالی (1)*", screen);
            screen = Do("item MsgListView 1");
            Assert.Matches("گیرندگان: +رضا کریمی", screen);
            // Deleting a sent message moves only the student's copy to the trash. The teacher's
            // copy of message 2 is untouched.
            Assert.Contains("alert \"اخطار\": آیا این پیام به حذف شده ها منتقل شود؟", Do("tap btnDelete"));
            Assert.Contains("alert \"پیام\": پیام به حذف شده ها منتقل شد", Do("answer بله"));
            screen = Do("answer تایید");
            Assert.Contains("2 ارسالی (0)*", screen);
            Assert.Contains("پیامی وجود ندارد", screen);
            Assert.True(Row(2, Student).MessageUser_Trash);
            Assert.False(Row(2, Teacher).MessageUser_Trash);
        }

        // Each folder shows fifteen a page; after a delete the next page adds only the messages not shown yet.
        [Fact]
        public void EachFolderShowsFifteenMessagesAPageNewestFirst()
        {
            // With the seed data, the inbox holds 22 messages, of which 12 are unread (10
            // odd-numbered plus 2 seeded). Sent holds 21 and trash holds 21.
            Twenty("پیام ", 1);
            Twenty("ارسال ", 2);
            Twenty("حذف ", 3);
            var screen = Messages("0012345678", "1234");
            Assert.Contains("1 دریافتی (12)*", screen);
            Assert.Contains("MsgListView ListView: 15 items", screen);
            // The first page shows the newest fifteen, subjects 20 down to 6.
            Assert.Contains("1. رضا کریمی | پیام 20 |", screen);
            Assert.Contains("15. رضا کریمی | پیام 6 |", screen);

            // inbox 22, sent 21, trash 21 and the two deleted before it; the fifteenth after the delete, the total left
            foreach (var (tab, subject, fifteenth, left) in new[] { (1, "پیام ", 5, 21), (2, "ارسال ", 5, 20), (3, "حذف ", 7, 22) })
            {
                Assert.Contains("MsgListView ListView: 15 items", tab == 1 ? screen : Do("tab " + tab));
                Do("cell MsgListView 1 btnDelete");
                // Deleting the first item leaves 14. The next page fills the list back to 15 with
                // the next older message and does not repeat any shown ones.
                Assert.Contains("MsgListView ListView: 14 items", Do("answer بله"));
                screen = Do("more MsgListView");
                Assert.Contains("MsgListView ListView: 15 items", screen);
                Assert.Matches("15\\. .*" + subject + fifteenth + " \\|", screen);
                screen = Do("more MsgListView");
                // A further page loads the rest. For example, the inbox had 22, one was deleted,
                // so 21 remain.
                Assert.Contains("MsgListView ListView: " + left + " items", screen);
            }
            // The seeded trash message 4 ends the trash list.
            Assert.Contains("22. علی محمدی | تعطیلی آموزشگاه |", screen);
        }

        // A further page that cannot be loaded (the token has expired meanwhile) is reported and leaves the list usable;
        // a folder that shows with the expired token sends the user to log in.
        [Fact]
        public void AFurtherPageThatFailsToLoadIsReported()
        {
            Twenty("پیام ", 1);
            Twenty("ارسال ", 2);
            Twenty("حذف ", 3);
            Messages("0012345678", "1234");
            var tokens = Store.Tokens.ToList();
            // Each pair moves to a tab other than the one just shown, so the following tab switch
            // really reloads a folder.
            foreach (var (tab, next) in new[] { (3, 1), (2, 3), (1, 2) })
            {
                Do("tab " + tab);
                // Clearing the tokens makes the next-page request fail. The list keeps its 15
                // items and the loading indicator is closed.
                Store.Tokens.Clear();
                var screen = Do("more MsgListView");
                Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
                Assert.Contains("MsgListView ListView: 15 items", screen);
                Assert.DoesNotContain("LoadingIndicatorPage1", screen);
                Assert.DoesNotContain("crash:", screen);
                // A folder that loads with the expired token leads to the login page. Restoring
                // the tokens and going back resumes the session.
                Assert.StartsWith("StudentMDPage > NavigationPage > Login", Do("tab " + next));
                foreach (var t in tokens)
                    Store.Tokens[t.Key] = t.Value;
                Do("back");
            }
            Store.Tokens.Clear();
            // Opening a message with no token also leads to login.
            Assert.StartsWith("StudentMDPage > NavigationPage > Login", Do("item MsgListView 1"));
        }

        [Fact]
        public void ANewerMessageGivesOneNotice()
        {
            Start();
            // Before login, the jobs post no notification.
            Assert.DoesNotContain("notification:", RunJobs());
            Phone.Reset();
            Login("0012345678", "1234");
            // After login, the first run finds messages newer than the stored LastMessageID
            // (default "0") and stores 4, the highest seeded id.
            Assert.Contains("notification: نمونه: شما پیام جدید دارید", RunJobs());
            Assert.Equal("4", CrossSettings.Current.GetValueOrDefault("LastMessageID", "0"));
            // A second run with nothing newer posts nothing.
            Assert.DoesNotContain("notification:", RunJobs());

            var m = Store.Add(new Pub_Message { Message_Company_Ref = 1, Message_UserID = Teacher, Message_Subject = "یادآوری", Message_Body = "متن", Message_Date = DateTime.Now });
            Store.Add(new Pub_MessageUser { MessageUser_Company_Ref = 1, MessageUser_Message_Ref = m.Message_ID, MessageUser_UserID = Student, MessageUser_Folder = 1 });
            // A newer message posts the notice again and moves LastMessageID to that message's id.
            Assert.Contains("notification: نمونه: شما پیام جدید دارید", RunJobs());
            Assert.Equal(m.Message_ID.ToString(), CrossSettings.Current.GetValueOrDefault("LastMessageID", "0"));

            // the refresh at a start near expiry, refused (the password was changed meanwhile), keeps the stored login
            var token = CrossSettings.Current.GetValueOrDefault("AccessToken", "");
            // Setting the expiry to thirty minutes ahead makes the next start try a refresh.
            // Changing the account password makes that refresh fail.
            CrossSettings.Current.AddOrUpdateValue("AccessTokenExpiration", DateTime.UtcNow.AddMinutes(30));
            Store.L<SolmedexApi.Account>().Single(a => a.UserName == "0012345678").Password = "4321";
            Phone.Reset();
            Start();
            // After the failed refresh, the stored access token is unchanged.
            Assert.Equal(token, CrossSettings.Current.GetValueOrDefault("AccessToken", ""));
        }

        [Fact]
        public void AnAttachmentIsSavedInTheDownloadFolderAndAMissingOneIsNot()
        {
            // The file row now points at a name with no stored file, so the download saves nothing
            // and shows neither a download line nor an alert.
            Store.Get<Pub_MessageFile>(1).MessageFile_FileName = "homework-7.txt";
            Messages("0012345678", "1234");
            Do("item MsgListView 2");
            var screen = Do("cell AttachListView 1 btnDownload");
            Assert.DoesNotContain("download:", screen);
            Assert.DoesNotContain("alert", screen);
            Assert.False(File.Exists(Path.Combine(DeviceHost.DownloadFolder, "homework-7.txt")));

            Do("back");
            Store.Get<Pub_MessageFile>(1).MessageFile_FileName = "homework-6.txt";
            Do("item MsgListView 2");
            screen = Do("cell AttachListView 1 btnDownload");
            var saved = Path.Combine(DeviceHost.DownloadFolder, "homework-6.txt");
            Assert.Contains("download: " + saved, screen);
            // With the name restored, the file is saved once in DownloadFolder with the same
            // content, and exactly one success alert shows.
            Assert.Single(screen.Split('\n'), l => l.Contains("alert \"پیام\": دانلود انجام شد"));
            Assert.Equal(File.ReadAllText(Path.Combine(Store.FilesDir, "homework-6.txt")), File.ReadAllText(saved));
        }
    }
}
