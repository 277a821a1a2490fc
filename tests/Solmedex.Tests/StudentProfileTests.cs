/*
 * Exercises the student's profile editor: the main fields, the linked province and city pickers,
 * the Persian date picker and the checks made on save. It also covers the phone, education history
 * and attachment lists, and the avatar uploader reached from the shell. Each test logs in as the
 * seed student, edits through screen commands, then checks both the page and the stored customer
 * rows. Going offline before a save or delete must end in the error toast, with no crash and no
 * loading page left open.
 */
using System;
using System.IO;
using System.Linq;
using Solmedex.Model.Tables;
using SolmedexApi;
using Xunit;

namespace Solmedex.Tests
{
    // The seed student (customer 1): Tehran / Tehran, two phones, one education history, the national card attachment.
    public class StudentProfileTests : AppTest
    {
        /// <summary>
        /// The property calls the store on each access, so every assertion sees the latest saved
        /// values.
        /// </summary>
        Pub_Customer Customer => Store.Get<Pub_Customer>(1);

        string OpenProfile()
        {
            Login("0012345678", "1234");
            Do("menu");
            return Do("tap btnEditProfile");
        }

        [Fact]
        public void SavedProfileShowsWhenThePageIsOpenedAgain()
        {
            var screen = OpenProfile();
            Assert.Contains("entFName Entry: سارا", screen);
            Assert.Contains("CityPicker Picker: \"شهر\" تهران (1 تهران | 2 شهریار)", screen);
            Do("type entShsh 4521");
            // Picking province 2 reloads the city picker with that province's cities.
            Assert.Contains("CityPicker Picker: \"شهر\" اصفهان (1 اصفهان | 2 کاشان)", Do("pick ProvincePicker 2"));
            Do("pick CityPicker 2");
            Do("tap stackBDate");
            // The date 10 Mordad 1380 is stored as 2001-08-01, as the assertion after the save
            // checks.
            Assert.Contains("lblSelectedDateLong Label: چهارشنبه 10 مرداد 1380", PickDate(1380, 5, 10));
            Assert.Contains("entBirthday Entry (disabled): 1380/05/10", Do("tap 6"));
            Do("tap btnSave");
            Assert.Contains("alert \"پیام\": اطلاعات شما با موفقیت ذخیره شد", Do("answer بله"));
            // Province and city are stored as ids 2 and 4, not as their positions in the pickers.
            Assert.Equal(("4521", 2L, 4L, new DateTime(2001, 8, 1)), (Customer.Customer_Shsh, Customer.Customer_Province_Ref.Value, Customer.Customer_City_Ref.Value, Customer.Customer_BirthDay.Value));

            Do("answer تایید");
            Do("back");
            screen = Do("tap 4");
            Assert.Contains("entShsh Entry: 4521", screen);
            Assert.Contains("ProvincePicker Picker: \"استان\" اصفهان", screen);
            Assert.Contains("CityPicker Picker: \"شهر\" کاشان", screen);
            Assert.Contains("entBirthday Entry (disabled): 1380/05/10", screen);
        }

        // Esfand has 30 days in a leap year (1403) and 29 otherwise; "today" goes back to today's date.
        [Fact]
        public void PersianDatePickerFollowsTheCalendar()
        {
            OpenProfile();
            var screen = Do("tap stackMarDate");
            Assert.Contains("lblSelectedDate Label: " + Fa(DateTime.Today), screen);
            // Esfand 1402 has 29 days. Month item 11 in the same year has 30.
            Assert.Contains("lstDay ListView: 29 items", PickDate(1402, 12, 1));
            Assert.Contains("lstDay ListView: 30 items", Do("item lstMonth 11"));
            // Year item n is year 1299 + n: item 104 is 1403 and item 105 is 1404.
            Do("item lstYear 104");
            Assert.Contains("lstDay ListView: 30 items", Do("item lstMonth 12"));
            Assert.Contains("lblSelectedDate Label: 1403/12/30", Do("item lstDay 30"));
            // another year rebuilds the days: Esfand 1404 has 29, and the day goes back to its first
            screen = Do("item lstYear 105");
            Assert.Contains("lstDay ListView: 29 items", screen);
            Assert.Contains("lblSelectedDate Label: 1404/12/01", screen);
            Assert.Contains("lblSelectedDate Label: " + Fa(DateTime.Today), Do("tap 7"));
            PickDate(1399, 7, 1);
            Assert.Contains("entMarDate Entry (disabled): 1399/07/01", Do("tap 6"));
            Do("tap btnSave");
            Do("answer بله");
            // 1399/07/01 is stored as 2020-09-22.
            Assert.Equal(new DateTime(2020, 9, 22), Customer.Customer_MarriageDate);
            Do("answer تایید");
            Do("tap 18");
            Do("tap btnSave");
            Do("answer بله");
            // The tap on view 18 followed by a save leaves no marriage date stored.
            Assert.Null(Customer.Customer_MarriageDate);
        }

        [Fact]
        public void ProfileSaveChecksPasswordAndRequiredNames()
        {
            OpenProfile();
            Do("type entPassword 12345");
            // Five characters are refused, so six is the shortest password accepted.
            Assert.Contains("alert \"خطا\": طول رمز باید بیشتر از ۵ حرف باشد", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entPassword 123456");
            Do("type entPasswordConfirm 123457");
            Assert.Contains("alert \"خطا\": رمز جدید و تکرار آن باید برابر باشند", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entPasswordConfirm 123456");
            Do("type entLName ");
            Do("tap btnSave");
            // The empty last name is refused only after the save question is answered, and the
            // stored name stays unchanged.
            Assert.Contains("alert \"پیام\": نام و نام خانوادگی را وارد نمایید", Do("answer بله"));
            Assert.Equal("احمدی", Customer.Customer_LName);
            Do("answer تایید");
            Do("type entLName احمدی نیا");
            Do("tap btnSave");
            Do("answer بله");
            Assert.Equal("احمدی نیا", Customer.Customer_LName);
            Do("answer تایید");
            // The next login must use the new password, and the shell shows the new last name.
            Assert.Contains("lblCustomerName Label: سارا احمدی نیا", Login("0012345678", "123456"));

            Do("menu");
            Do("tap btnEditProfile");
            Offline();
            Do("tap btnSave");
            var screen = Do("answer بله");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            // The loading page must close even when the save fails.
            Assert.DoesNotContain("LoadingIndicatorPage1", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void PhonesAreAddedEditedAndDeleted()
        {
            OpenProfile();
            Do("tab 4");
            Do("tap btnAllPhone");
            // The phone type is checked before the number, and nothing is saved until both are
            // given.
            Assert.Contains("alert \"خطا\": نوع شماره را انتخاب نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("pick pickerPhoneType 3");
            Assert.Contains("alert \"خطا\": شماره را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entNumber 02166554433");
            Do("type entDesc دفتر");
            Do("tap btnSave");
            var screen = Do("answer تایید");
            // The new work phone is listed third, after the two seeded phones.
            Assert.Contains("3. محل کار | 02166554433 | دفتر", screen);
            Assert.Contains("2 entNumber Entry: 02188776655", Do("cell PhonesListView 2 btnEditPhone"));
            Do("type entNumber 02188776600");
            Do("tap btnSave");
            Assert.Contains("2. منزل | 02188776600 | منزل", Do("answer تایید"));
            Do("cell PhonesListView 1 btnDeletePhone");
            screen = Do("answer بله");
            Assert.Contains("PhonesListView ListView: 2 items", screen);
            // Deleting the first phone leaves the edited home number and the new one, in that
            // order.
            Assert.Equal(new[] { "02188776600", "02166554433" }, Store.L<Pub_CustomerPhoneRel>().Where(p => p.CustomerPhoneRel_Customer_Ref == 1).Select(p => p.CustomerPhoneRel_Phone));

            Offline();
            Do("cell PhonesListView 1 btnDeletePhone");
            screen = Do("answer بله");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void EducationHistoryIsAddedEditedAndDeleted()
        {
            OpenProfile();
            Do("tab 2");
            Do("tap btnAddHistory");
            Assert.Contains("alert \"خطا\": عنوان دوره را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entCourse مکالمه پیشرفته");
            Do("tap stackEDate");
            PickDate(1402, 3, 31);
            Do("tap 6");
            Do("tap btnSave");
            // The new entry is listed second, with its end date.
            Assert.Contains("2. مکالمه پیشرفته | تا 1402/03/31", Do("answer تایید"));
            Do("cell HistoryListView 1 btnEditHistory");
            Do("type entScore 19");
            Do("tap btnSave");
            Assert.Contains("| نمره: 19 |", Do("answer تایید"));
            Do("cell HistoryListView 2 btnDeleteHistory");
            // Answering "no" keeps both entries.
            Assert.Contains("HistoryListView ListView: 2 items", Do("answer خیر"));
            Do("cell HistoryListView 2 btnDeleteHistory");
            Assert.Contains("HistoryListView ListView: 1 items", Do("answer بله"));
            // Entry 1 was edited to score 19 and entry 2 deleted, so the remaining row is the
            // edited one, with the score stored as text.
            Assert.Equal("19", Store.L<Pub_EducationHistory>().Single(h => h.EducationHistory_Customer_Ref == 1).EducationHistory_Score);

            Offline();
            Do("cell HistoryListView 1 btnDeleteHistory");
            var screen = Do("answer بله");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void AttachmentsAreUploadedOncePerTypeAndDownloaded()
        {
            var photo = NewFile("photo.jpg", "personal photo");
            OpenProfile();
            Do("tab 5");
            var screen = Do("tap btnAddAttachment");
            // Only the personal photo type is offered, because the national card is already
            // attached.
            Assert.Contains("pickerAttachType Picker: \"نوع ضمیمه\" عکس پرسنلی (1 عکس پرسنلی)", screen);
            Assert.Contains("alert \"خطا\": تصویری انتخاب نشده است", Do("tap 5"));
            Do("answer تایید");
            Do("tap btnPick");
            Do("file " + NewFile("empty.jpg", ""));
            screen = Do("tap 5");
            // An empty file fails with the error toast, and the loading page must not stay open.
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("LoadingIndicatorPage1", screen);
            Do("tap btnPick");
            Do("file " + photo);
            Do("tap 5");
            screen = Do("answer تایید");
            var saved = Store.L<Pub_Attachment>().Single(a => a.Attachment_Customer_Ref == 1 && a.Attachment_AttachmentType_Ref == 2);
            Assert.Contains("2. عکس پرسنلی | " + saved.Attachment_FileName, screen);
            // The file name comes from the stored row, and the saved file's content must match the
            // chosen file.
            Assert.Equal("personal photo", File.ReadAllText(Path.Combine(Store.FilesDir, saved.Attachment_FileName)));
            Assert.Contains("download: ", Do("cell AttachmentListView 2 btnDownload"));
            Do("answer تایید");
            // With every type attached, adding again shows the all-sent message instead of the
            // form.
            Assert.Contains("lblMsg Label: همه ضمايم قبلا ارسال شده است", Do("tap btnAddAttachment"));
        }

        [Fact]
        public void AvatarUploadRefreshesTheShellsPicture()
        {
            var photo = NewFile("avatar.png", "avatar");
            Login("0012345678", "1234");
            Do("tap CustomerPic");
            Assert.Contains("alert \"خطا\": تصویری انتخاب نشده است", Do("tap 5"));
            Do("answer تایید");
            Do("tap 3");
            Do("file " + photo);
            Do("tap 5");
            var screen = Do("answer تایید");
            // The stored picture name keeps the chosen file's extension.
            Assert.EndsWith(".png", Customer.Customer_Picture);
            Assert.Equal("avatar", File.ReadAllText(Path.Combine(Store.FilesDir, Customer.Customer_Picture)));
            // Both the dashboard picture and the menu avatar point at the new file under Url/Files
            // with no new login.
            Assert.Contains("CustomerPic Image (tap): " + Url + "/Files/" + Customer.Customer_Picture, screen);
            Assert.Contains("imgAvatar Image (tap): " + Url + "/Files/" + Customer.Customer_Picture, Do("menu"));
        }
    }
}
