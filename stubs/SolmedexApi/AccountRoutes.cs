// Stand-in for the institute's server: /Token and /api/Account (logins, companies and branches of a user, messages, requests, modules).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solmedex.Model.Tables;

namespace SolmedexApi
{
    public static class AccountRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;
            const string A = "/api/Account/";

            a.Post("/Token", c =>
            {
                var acc = db.AccountOf(c.Form?["username"].ToString());
                if (c.Form?["grant_type"].ToString() != "password" || acc == null || acc.Password != c.Form["password"].ToString())
                {
                    return Microsoft.AspNetCore.Http.Results.Text(new JObject { ["error"] = "invalid_grant", ["error_description"] = "نام کاربری یا رمز عبور اشتباه است" }.ToString(Formatting.None), "application/json; charset=utf-8", null, 400);
                }
                var expires = DateTime.UtcNow.AddDays(14);
                return new JObject
                {
                    ["access_token"] = db.IssueToken(acc, expires),
                    ["User_ID"] = acc.UserID.ToString(),
                    ["Customer_ID"] = CustomersOf(db, acc.UserID).Select(x => x.Customer_ID).FirstOrDefault(),
                    ["roles"] = JsonConvert.SerializeObject(acc.Roles),
                    [".expires"] = expires.ToString("o")
                };
            }, true);

            a.Post(A + "SendPassword", c =>
            {
                var acc = db.AccountOf(c.Q("username"));
                var customer = acc == null ? null : CustomersOf(db, acc.UserID).FirstOrDefault();
                string mobile = db.L<Pub_CustomerPhoneRel>().Where(p => p.CustomerPhoneRel_Customer_Ref == customer?.Customer_ID).OrderBy(p => p.CustomerPhoneRel_Phone.StartsWith("09") ? 0 : 1).Select(p => p.CustomerPhoneRel_Phone).FirstOrDefault();
                if (mobile == null)
                {
                    return Api.Fail("کاربری با این کد ملی و شماره همراه یافت نشد");
                }
                db.Add(new Sms { Sms_Mobile = mobile, Sms_Text = "رمز عبور شما: " + acc.Password });
                return "رمز عبور به شماره " + mobile.Substring(0, 4) + "***" + mobile.Substring(mobile.Length - 4) + " پیامک شد";
            }, true);

            a.Get(A + "SelectModules", c => Views.Of(db.L<AppModules>().FirstOrDefault(x => x.Company_ID == c.L("companyId")), m => Store.As("AppModules", m)), true);
            a.Get(A + "StudentCanEditProfile", c => new Bare(db.Config["StudentCanEditProfile"]), true);
            a.Get(A + "TeacherCanEditProfile", c => new Bare(db.Config["TeacherCanEditProfile"]), true);
            a.Get(A + "PersonelCanEditProfile", c => new Bare(db.Config["PersonelCanEditProfile"]), true);

            a.Get(A + "getUserCompanyCount", c => new Bare(CompaniesOf(db, G(c.Q("userId"))).Count()));
            a.Get(A + "getUserCompanyID", c => new Bare(CompaniesOf(db, G(c.Q("userId"))).FirstOrDefault()));
            a.Get(A + "getUserBranchCount", c => new Bare(BranchIdsOf(db, G(c.Q("userId")), c.L("companyId")).Count()));
            a.Get(A + "getUserBranchID", c => new Bare(BranchIdsOf(db, G(c.Q("userId")), c.L("companyId")).FirstOrDefault()));
            a.Get(A + "SelectUserBranchList", c => Views.BranchesOf(db, UserBranchIds(db, c.Q("username"), 0)));

            // messages: one Pub_MessageUser row per holder; Folder 1 inbox, 2 sent; the trash is MessageUser_Trash (folder "3" in queries)
            a.Put(A + "InsertMessage", c =>
            {
                var m = c.Body<Pub_Message>();
                if (string.IsNullOrWhiteSpace(m.Message_Subject) && string.IsNullOrWhiteSpace(m.Message_Body))
                {
                    return Api.Fail("متن پیام خالی است");
                }
                m.Message_UserID = c.User.UserID;
                m.Message_FileCount = 0;
                m.Message_Date = m.Message_Date == default ? DateTime.Now : m.Message_Date;
                db.Add(m);
                db.Add(new Pub_MessageUser { MessageUser_Company_Ref = m.Message_Company_Ref, MessageUser_Message_Ref = m.Message_ID, MessageUser_UserID = c.User.UserID, MessageUser_Folder = 2, MessageUser_IsRead = true });
                return m.Message_ID.ToString();
            });
            a.Put(A + "InsertMessageFile", c =>
            {
                var f = db.Add(c.Body<Pub_MessageFile>());
                return f.MessageFile_ID.ToString();
            });
            a.Put(A + "InsertMessageAttachment", c =>
            {
                var at = c.Body<Pub_MessageAttachment>();
                var m = db.Get<Pub_Message>(at.MessageAttachment_Messgae_Ref);
                if (m == null || db.Get<Pub_MessageFile>(at.MessageAttachment_MessageFile_Ref) == null)
                {
                    return Api.Fail("پیام یا فایل یافت نشد");
                }
                db.Add(at);
                m.Message_FileCount = db.L<Pub_MessageAttachment>().Count(x => x.MessageAttachment_Messgae_Ref == m.Message_ID);
                return "1";
            });
            a.Put(A + "InsertMessageUser", c =>
            {
                var mu = c.Body<Pub_MessageUser>();
                var m = db.Get<Pub_Message>(mu.MessageUser_Message_Ref);
                if (m == null || mu.MessageUser_UserID == null || Views.Named(db, mu.MessageUser_UserID) == null)
                {
                    return Api.Fail("گیرنده پیام یافت نشد");
                }
                mu.MessageUser_Folder = mu.MessageUser_Folder == 0 ? (byte)1 : mu.MessageUser_Folder;
                mu.MessageUser_IsRead = false;
                mu.MessageUser_Trash = false;
                db.Add(mu);
                return "1";
            });
            a.Del(A + "DeleteMessageUser", c =>
            {
                var mu = db.Get<Pub_MessageUser>(c.L("messageUserId"));
                if (mu == null || mu.MessageUser_UserID != c.User.UserID)
                {
                    return "پیام یافت نشد";
                }
                if (mu.MessageUser_Trash)
                {
                    db.Remove<Pub_MessageUser>(mu.MessageUser_ID);
                }
                else
                {
                    mu.MessageUser_Trash = true;
                }
                return "1";
            });
            a.Put(A + "SetMessageRead", c =>
            {
                var mu = db.Get<Pub_MessageUser>(c.L("messageUserId"));
                if (mu == null)
                {
                    return "پیام یافت نشد";
                }
                mu.MessageUser_IsRead = c.Q("isRead") == "1";
                return "1";
            });
            a.Get(A + "SelectMessage", c => Views.Of(db.Get<Pub_Message>(c.L("messageId")), m => Store.As<Pub_Message>(Views.Named(db, m.Message_UserID, "Sender"), m)));
            a.Get(A + "SelectMessageAttachments", c => db.L<Pub_MessageAttachment>().Where(x => x.MessageAttachment_Messgae_Ref == c.L("messageId")).Select(x => Store.As<Pub_MessageAttachment>(x, db.Get<Pub_MessageFile>(x.MessageAttachment_MessageFile_Ref))));
            a.Get(A + "SelectAllMessageRecipients", c => db.L<Pub_MessageUser>().Where(x => x.MessageUser_Message_Ref == c.L("messageId") && x.MessageUser_Folder == 1)
                .Select(x => Store.As<Pub_MessageRecipient>(Views.Named(db, x.MessageUser_UserID))).ToList());
            a.Get(A + "SelectUserMessagesCount", c => new Bare(Folder(db, c).Count(x => c.Q("isRead") == "null" || x.MessageUser_IsRead == (c.Q("isRead") == "1"))));
            a.Get(A + "SelectLastMessageID", c => new Bare(db.L<Pub_MessageUser>().Where(x => x.MessageUser_UserID == G(c.Q("userId")) && x.MessageUser_Folder == 1 && x.MessageUser_Company_Ref == c.L("companyId")).Select(x => x.MessageUser_Message_Ref).DefaultIfEmpty(0).Max()));
            a.Get(A + "SelectUserMessages", c => Views.Page(Folder(db, c).Select(x => (Row: x, Msg: db.Get<Pub_Message>(x.MessageUser_Message_Ref))).Where(x => x.Msg != null)
                .OrderByDescending(x => x.Msg.Message_Date).ThenByDescending(x => x.Msg.Message_ID), c)
                .Select(x =>
                {
                    var to = x.Row.MessageUser_Folder == 2 ? db.L<Pub_MessageUser>().FirstOrDefault(r => r.MessageUser_Message_Ref == x.Msg.Message_ID && r.MessageUser_Folder == 1)?.MessageUser_UserID : x.Row.MessageUser_UserID;
                    return Store.As<Pub_MessageUser>(new { ShowRecipient = x.Row.MessageUser_Folder == 2 }, x.Row, Views.Named(db, to, "Recipient"), Views.Named(db, x.Msg.Message_UserID, "Sender"), x.Msg);
                }).ToList());

            // requests and ideas; a role flag of 1 keeps the types of that role, 0 puts no condition on it
            a.Get(A + "SelectAllRequestType", c => db.L<Req_RequestType>().Where(t => t.RequestType_Company_Ref == c.L("companyId") && !t.RequestType_Archive && t.RequestType_Kind == c.L("kind")
                && (c.Q("student") != "1" || t.RequestType_Student) && (c.Q("teacher") != "1" || t.RequestType_Teacher) && (c.Q("personel") != "1" || t.RequestType_Personel)));
            a.Get(A + "SelectAllRequestCount", c => new Bare(Requests(db, c).Count()));
            a.Get(A + "SelectAllRequest", c => Views.Page(Requests(db, c).OrderByDescending(r => r.Request_Date).ThenByDescending(r => r.Request_ID), c).Select(r =>
            {
                var t = db.Get<Req_RequestType>(r.Request_RequestType_Ref);
                return Store.As<Req_Request>(r, t, db.Get<Req_RequestStatus>(r.Request_RequestStatus_Ref), db.Get<Pub_Customer>(r.Request_Customer_Ref));
            }).ToList());
            a.Put(A + "InsertRequest", c =>
            {
                var r = c.Body<Req_Request>();
                if (db.Get<Req_RequestType>(r.Request_RequestType_Ref) == null || string.IsNullOrWhiteSpace(r.Request_Body))
                {
                    return Api.Fail("نوع یا متن درخواست مشخص نیست");
                }
                r.Request_RequestStatus_Ref = 1;
                r.Request_Date = DateTime.Now;
                db.Add(r);
                return r.Request_ID.ToString();
            });
            a.Put(A + "InsertRequestComment", c =>
            {
                var rc = c.Body<Req_RequestComment>();
                if (db.Get<Req_Request>(rc.RequestComment_Request_Ref) == null || string.IsNullOrWhiteSpace(rc.RequestComment_Body))
                {
                    return Api.Fail("درخواست یا متن یافت نشد");
                }
                rc.RequestComment_Date = DateTime.Now;
                db.Add(rc);
                return "1";
            });
            a.Get(A + "SelectAllRequestComment", c => db.L<Req_RequestComment>().Where(x => x.RequestComment_Request_Ref == c.L("requestId")).OrderBy(x => x.RequestComment_Date)
                .Select(x => Store.As<Req_RequestComment>(x, db.Get<Pub_User>(x.RequestComment_User_Ref ?? 0))));
            a.Put(A + "SetRequestStatus", c =>
            {
                var r = db.Get<Req_Request>(c.L("requestId"));
                if (r == null || db.Get<Req_RequestStatus>(c.L("statusId")) == null)
                {
                    return Api.Fail("درخواست یافت نشد");
                }
                r.Request_RequestStatus_Ref = c.L("statusId");
                return "1";
            });
        }

        public static Guid? G(string s) => Guid.TryParse(s, out var g) ? g : (Guid?)null;

        public static IEnumerable<Pub_Customer> CustomersOf(Store db, Guid? userId) => db.L<Pub_Customer>().Where(x => x.Customer_UserID == userId);

        public static IEnumerable<long> CompaniesOf(Store db, Guid? userId) => CustomersOf(db, userId).Select(x => x.Customer_Company_Ref)
            .Concat(db.L<Pub_User>().Where(u => u.User_UserID == userId).Select(u => u.User_Company_Ref)).Distinct();

        // branches of a user in a company: a customer's branch memberships, an institute user's branches (all the company's when none is named)
        public static IEnumerable<long> BranchIdsOf(Store db, Guid? userId, long companyId)
        {
            var ids = CustomersOf(db, userId).Where(x => x.Customer_Company_Ref == companyId)
                .SelectMany(x => db.L<Pub_CustomerBranchRel>().Where(r => r.CustomerBranchRel_Customer_Ref == x.Customer_ID)).Select(r => r.CustomerBranchRel_Branch_Ref).ToList();
            if (db.L<Pub_User>().Any(u => u.User_UserID == userId && u.User_Company_Ref == companyId))
            {
                ids.AddRange(db.L<Pub_Branch>().Select(b => b.Branch_ID));
            }
            return ids.Where(id => db.Get<Pub_Branch>(id)?.Branch_Company_Ref == companyId).Distinct();
        }

        // branches of a login in its companies (companyId 0: all of them)
        public static List<long> UserBranchIds(Store db, string username, long companyId)
        {
            var acc = db.AccountOf(username);
            return acc == null ? new List<long>() : CompaniesOf(db, acc.UserID).Where(co => Views.Any(companyId, co)).SelectMany(co => BranchIdsOf(db, acc.UserID, co)).ToList();
        }

        static IEnumerable<Pub_MessageUser> Folder(Store db, Ctx c)
        {
            var user = G(c.Q("userId"));
            long folder = c.L("folder");
            return db.L<Pub_MessageUser>().Where(x => x.MessageUser_UserID == user && x.MessageUser_Company_Ref == c.L("companyId")
                && (folder == 3 ? x.MessageUser_Trash : !x.MessageUser_Trash && x.MessageUser_Folder == folder));
        }

        static IEnumerable<Req_Request> Requests(Store db, Ctx c) => db.L<Req_Request>().Where(r => r.Request_Branch_Ref == c.L("branchId") && Views.Any(c.L("customerId"), r.Request_Customer_Ref));
    }
}
