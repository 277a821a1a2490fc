/*
 * Drives the request screens end to end as the seeded student and teacher. Each test logs in and
 * opens the request list through Requests, sends UI commands through Do, and checks the screen
 * text and the Req_Request and Req_RequestComment rows in Store. The tests cover filing a request
 * with its checks, the comment thread, cancelling and reactivating, refusing comments on a
 * rejected request, the teacher's request types and ideas, and fifteen-per-page paging with a page
 * that fails to load.
 */
using System;
using System.Linq;
using Solmedex.Model.Tables;
using Xunit;

namespace Solmedex.Tests
{
    // Seed requests of branch 1: the student's 1 "تغییر ساعت کلاس" (under review, three comments) and 2 (done), the teacher's
    // 3 "مرخصی" (new). Types: 1, 2 for students, 3 for teachers and staff, 4 for staff; 5 and 6 are ideas (kind 1) of every role.
    public class RequestTests : AppTest
    {
        /// <summary>
        /// Logs in, then returns the screen text right after opening the request list.
        /// </summary>
        string Requests(string code, string password)
        {
            Login(code, password);
            return Do("tap btnRequest");
        }

        [Fact]
        public void AStudentFilesARequestOfTheirRoleOnceTypeAndTextAreGiven()
        {
            var screen = Requests("0012345678", "1234");
            Assert.Contains("RequestListView ListView: 2 items", screen);
            Assert.Contains("1. تغییر کلاس | تغییر ساعت کلاس | در حال بررسی |", screen);
            screen = Do("tap btnNewMsg");
            // The student's type picker offers only the two student types (1 and 2).
            Assert.Contains("pickerType Picker: \"نوع درخواست\" - (1 درخواست گواهی | 2 تغییر کلاس)", screen);
            Do("type entBody گواهی دوره Starter");
            // The type is checked before the text, even when a body is already typed. Typing an
            // empty body then triggers the text check.
            Assert.Contains("alert \"خطا\": نوع درخواست را انتخاب نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("pick pickerType 1");
            Do("type entBody ");
            Assert.Contains("alert \"خطا\": شرح درخواست را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entBody گواهی دوره Starter");
            Assert.Contains("alert \"پیام\": درخواست شما با موفقیت ثبت شد", Do("tap btnSave"));
            screen = Do("answer تایید");
            Assert.Contains("RequestListView ListView: 3 items", screen);
            Assert.Contains("1. درخواست گواهی | جدید |", screen);

            var request = Store.L<Req_Request>().Last();
            // The new request belongs to customer 1 and branch 1, with type 1, status 1 (new) and
            // the typed body.
            Assert.Equal((1L, 1L, 1L, 1L, "گواهی دوره Starter"), (request.Request_Customer_Ref, request.Request_Branch_Ref, request.Request_RequestType_Ref, request.Request_RequestStatus_Ref, request.Request_Body));
        }

        [Fact]
        public void CommentsShowAsAConversation()
        {
            Requests("0012345678", "1234");
            var screen = Do("item RequestListView 1");
            Assert.Contains("Label: وضعیت: در حال بررسی", screen);
            // A request under review shows no cancel button.
            Assert.DoesNotContain("btnCancel", screen);
            Assert.Contains("1. من | ساعت کاری من تغییر کرده است. |", screen);
            Assert.Contains("2. علی محمدی | کلاس صبح تکمیل است، در صورت انصراف اطلاع می دهیم. |", screen);
            // Tapping comment with an empty entry adds nothing, so the list stays at three
            // comments.
            Assert.Contains("CommentListView ListView: 3 items", Do("tap btnComment"));
            Do("type entComment کلاس عصر هم مناسب است");
            screen = Do("tap btnComment");
            Assert.Contains("toast: پیام شما ثبت شد", screen);
            Assert.Contains("4. من | کلاس عصر هم مناسب است |", screen);
            Assert.Equal(4, Store.L<Req_RequestComment>().Count(c => c.RequestComment_Request_Ref == 1));
            // Adding a comment leaves the request under review (status 2).
            Assert.Equal(2, Store.Get<Req_Request>(1).Request_RequestStatus_Ref);
        }

        [Fact]
        public void ACancelledRequestComesBackWithAComment()
        {
            Requests("0023456789", "2345");
            var screen = Do("item RequestListView 1");
            Assert.Contains("Label: وضعیت: جدید", screen);
            Do("tap btnCancel");
            // Answering no keeps the cancel button and status 1.
            Assert.Contains("btnCancel Button: لغو درخواست", Do("answer خیر"));
            Assert.Equal(1, Store.Get<Req_Request>(3).Request_RequestStatus_Ref);
            Do("tap btnCancel");
            screen = Do("answer بله");
            Assert.Contains("alert \"پیام\": این درخواست شما لغو شد", screen);
            Assert.Contains("Label: وضعیت: لغو شده", screen);
            Assert.DoesNotContain("btnCancel", screen);
            // Cancelling sets status 4 and hides the cancel button.
            Assert.Equal(4, Store.Get<Req_Request>(3).Request_RequestStatus_Ref);

            Do("answer تایید");
            Do("type entComment هنوز لازم است");
            screen = Do("tap btnComment");
            // A comment on a cancelled request sets it back to new (status 1) and brings back the
            // cancel button.
            Assert.Contains("toast: پیام شما ثبت شد و این درخواست مجدد فعال شد", screen);
            Assert.Contains("Label: وضعیت: جدید", screen);
            Assert.Contains("btnCancel Button: لغو درخواست", screen);
            Assert.Equal(1, Store.Get<Req_Request>(3).Request_RequestStatus_Ref);
            Assert.Contains("1. درخواست مرخصی | مرخصی | جدید |", Do("back"));
        }

        [Fact]
        public void ARejectedRequestTakesNoComment()
        {
            // Status 6 shows as rejected. The comment is refused with an alert, and the comment
            // count stays at 3.
            Store.Get<Req_Request>(1).Request_RequestStatus_Ref = 6;
            Requests("0012345678", "1234");
            var screen = Do("item RequestListView 1");
            Assert.Contains("Label: وضعیت: رد شده", screen);
            Do("type entComment لطفا بررسی مجدد");
            Assert.Contains("alert \"خطا\": درخواست شما رد شده است و ثبت گفتگو امکانپذیر نمی باشد", Do("tap btnComment"));
            Assert.Equal(3, Store.L<Req_RequestComment>().Count(c => c.RequestComment_Request_Ref == 1));
        }

        [Fact]
        public void ATeacherSeesTheTeachersTypesAndSendsAnIdea()
        {
            Requests("0023456789", "2345");
            // The teacher's picker offers a single type.
            Assert.Contains("(1 درخواست مرخصی)", Do("tap btnNewMsg"));
            Do("back");
            Do("back");
            // Menu entry 10 opens the idea page. The subject is checked first, then the text.
            Assert.Contains("NewIdeaPage \"انتقادات و پیشنهادات\"", Menu(10));
            Do("type entBody تهویه کلاس ها");
            Assert.Contains("alert \"خطا\": لطفا موضوع را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entSubject کلاس ها");
            Do("type entBody ");
            Assert.Contains("alert \"خطا\": لطفا نظر خود را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entBody تهویه کلاس ها بهتر شود");
            Assert.Contains("alert \"پیام\": با سپاس٬ نظر شما با موفقیت ثبت شد", Do("tap btnSave"));
            Assert.Contains("TeacherMDPageDetail", Do("answer تایید"));

            var idea = Store.L<Req_Request>().Last();
            // The idea is stored as a request of customer 2 with type 5 and appears first in that
            // customer's request list.
            Assert.Equal((2L, 5L, "کلاس ها", "تهویه کلاس ها بهتر شود"), (idea.Request_Customer_Ref, idea.Request_RequestType_Ref, idea.Request_Subject, idea.Request_Body));
            Assert.Contains("1. پیشنهاد | کلاس ها | جدید |", Do("tap btnRequest"));
        }

        [Fact]
        public void TheListShowsFifteenRequestsAPageNewestFirst()
        {
            // Requests dated today plus i minutes give 17 in all with the two seeded ones. The
            // newest, request 15, is listed first.
            for (int i = 1; i <= 15; i++)
                Store.Add(new Req_Request { Request_Branch_Ref = 1, Request_Customer_Ref = 1, Request_RequestType_Ref = 1, Request_RequestStatus_Ref = 1, Request_Subject = "درخواست " + i, Request_Body = "متن", Request_Date = DateTime.Today.AddMinutes(i) });
            var screen = Requests("0012345678", "1234");
            Assert.Contains("RequestListView ListView: 15 items", screen);
            Assert.Contains("1. درخواست گواهی | درخواست 15 |", screen);

            // a further page that cannot be loaded (the token has expired) is reported; opened again, the list loads it
            var tokens = Store.Tokens.ToList();
            Store.Tokens.Clear();
            // With the tokens cleared, the next page fails: an error toast shows, the list keeps
            // its 15 items and the loading indicator is closed.
            screen = Do("more RequestListView");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.Contains("RequestListView ListView: 15 items", screen);
            Assert.DoesNotContain("LoadingIndicatorPage1", screen);
            Assert.DoesNotContain("crash:", screen);
            foreach (var t in tokens)
                Store.Tokens[t.Key] = t.Value;
            Do("back");
            Do("tap btnRequest");
            // Reopened with the tokens restored, the next page adds the two seeded requests as
            // items 16 and 17.
            screen = Do("more RequestListView");
            Assert.Contains("RequestListView ListView: 17 items", screen);
            Assert.Contains("16. تغییر کلاس | تغییر ساعت کلاس |", screen);
            Assert.Contains("17. درخواست گواهی | گواهی دوره Elementary |", screen);
        }
    }
}
