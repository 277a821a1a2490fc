// Stand-in for the institute's server: /api/customer (profile, phones, education history, attachments, credit, check-in, salary confirmation).
using System;
using System.IO;
using System.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;

namespace SolmedexApi
{
    public static class CustomerRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;
            const string C = "/api/customer/";

            a.Get(C + "isCustomerTeacher", c => new Bare(db.L<Pub_CustomerBranchRel>().Any(r => r.CustomerBranchRel_Customer_Ref == c.L("customerId") && r.CustomerBranchRel_Kind == 2 && Views.Any(c.L("branchId"), r.CustomerBranchRel_Branch_Ref)) ? 1 : 0));
            a.Get(C + "SelectCustomer", c => Views.Of(db.Get<Pub_Customer>(c.L("customerId")), cu => Store.As<Pub_Customer>(new { Customer_Password = "" }, cu)));
            a.Get(C + "GetCustomerCredit", c => new Bare(Views.Credit(db, c.L("customerId"), c.L("branchId")).ToString("0")));
            a.Get(C + "SelectCustomerCompany", c => AccountRoutes.CompaniesOf(db, AccountRoutes.G(c.Q("userId"))).Select(id => db.Get<Pub_Company>(id)).ToList());
            a.Get(C + "SelectAllCustomerBranch", c => Views.BranchesOf(db, Memberships(db, c, "no")));
            a.Get(C + "SelectAllCustomerBranchWithKind", c => Views.BranchesOf(db, Memberships(db, c, c.Q("kind"))));

            a.Put(C + "UpdateCustomer", c =>
            {
                var cu = db.Get<Pub_Customer>(c.L("customerId"));
                var body = c.Body<Pub_Customer>();
                if (cu == null || string.IsNullOrWhiteSpace(body.Customer_FName) || string.IsNullOrWhiteSpace(body.Customer_LName))
                {
                    return "نام و نام خانوادگی را وارد نمایید";
                }
                Store.CopyInto(body, cu, "Customer_ID", "Customer_Company_Ref", "Customer_UserID", "Customer_Password", "Customer_Picture", "Customer_IsTeacher", "Customer_Active", "Customer_NCode");
                var acc = db.L<Account>().FirstOrDefault(x => x.UserID == cu.Customer_UserID);
                if (acc != null && !string.IsNullOrEmpty(body.Customer_Password))
                {
                    acc.Password = body.Customer_Password;
                }
                return "اطلاعات شما با موفقیت ذخیره شد";
            });
            a.Put(C + "UpdateCustomerPic", c =>
            {
                var cu = db.Get<Pub_Customer>(c.L("customerId"));
                if (cu == null || !File.Exists(Path.Combine(db.FilesDir, Path.GetFileName(c.Q("filename")))))
                {
                    return "فایل تصویر یافت نشد";
                }
                cu.Customer_Picture = Path.GetFileName(c.Q("filename"));
                return "1";
            });

            a.Get(C + "SelectAllCustomerPhone", c => db.L<Pub_CustomerPhoneRel>().Where(p => p.CustomerPhoneRel_Customer_Ref == c.L("customerId")).Select(p => Store.As<CustomerPhone>(p, db.Get<Pub_PhoneType>(p.CustomerPhoneRel_PhoneType_Ref))));
            a.Get(C + "SelectCustomerPhone", c => db.Get<Pub_CustomerPhoneRel>(c.L("phoneId")));
            a.Put(C + "SaveCustomerPhone", c =>
            {
                var body = c.Body<CustomerPhone>();
                if (string.IsNullOrWhiteSpace(body.CustomerPhoneRel_Phone) || db.Get<Pub_PhoneType>(body.CustomerPhoneRel_PhoneType_Ref) == null)
                {
                    return "شماره و نوع تلفن را وارد نمایید";
                }
                body.CustomerPhoneRel_Customer_Ref = c.L("customerId");
                var old = db.Get<Pub_CustomerPhoneRel>(body.CustomerPhoneRel_ID);
                if (old == null)
                {
                    db.Add(Store.As<Pub_CustomerPhoneRel>(body));
                    return "1";
                }
                Store.CopyInto(body, old, "CustomerPhoneRel_ID");
                return "2";
            });
            a.Del(C + "DeleteCustomerPhone", c => db.Remove<Pub_CustomerPhoneRel>(c.L("phoneId")) ? "1" : "شماره یافت نشد");

            a.Get(C + "SelectAllEducationHistory", c => db.L<Pub_EducationHistory>().Where(h => h.EducationHistory_Customer_Ref == c.L("customerId")));
            a.Get(C + "SelectEducationHistory", c => db.Get<Pub_EducationHistory>(c.L("eduId")));
            a.Put(C + "SaveEducationHistory", c =>
            {
                var body = c.Body<Pub_EducationHistory>();
                if (string.IsNullOrWhiteSpace(body.EducationHistory_Course) || db.Get<Pub_Customer>(body.EducationHistory_Customer_Ref) == null)
                {
                    return "عنوان دوره را وارد نمایید";
                }
                var old = db.Get<Pub_EducationHistory>(body.EducationHistory_ID);
                if (old == null)
                {
                    db.Add(body);
                    return "1";
                }
                Store.CopyInto(body, old, "EducationHistory_ID");
                return "2";
            });
            a.Del(C + "DeleteEducationHistory", c => db.Remove<Pub_EducationHistory>(c.L("historyId")) ? "1" : "سابقه یافت نشد");

            a.Get(C + "SelectAllCustomerAttachment", c => db.L<Pub_Attachment>().Where(x => x.Attachment_Customer_Ref == c.L("customerId"))
                .Select(x => Store.As("CustomerAttachment", x, db.Get<Pub_AttachmentType>(x.Attachment_AttachmentType_Ref))).ToList());
            a.Put(C + "SaveCustomerAttachment", c =>
            {
                var body = c.Body<Pub_Attachment>();
                if (db.Get<Pub_AttachmentType>(body.Attachment_AttachmentType_Ref) == null || string.IsNullOrEmpty(body.Attachment_FileName))
                {
                    return "نوع مدرک یا فایل مشخص نیست";
                }
                var old = db.L<Pub_Attachment>().FirstOrDefault(x => x.Attachment_Customer_Ref == body.Attachment_Customer_Ref && x.Attachment_AttachmentType_Ref == body.Attachment_AttachmentType_Ref);
                if (old != null)
                {
                    old.Attachment_FileName = body.Attachment_FileName;
                }
                else
                {
                    db.Add(body);
                }
                return "1";
            });

            a.Put(C + "InsertAttendance", c =>
            {
                var x = c.Body<App_Attendance>();
                var branch = db.Get<Pub_Branch>(x.Attendance_Branch_Ref);
                if (branch == null || db.Get<Pub_Customer>(x.Attendance_Customer_Ref) == null)
                {
                    return Api.Fail("شعبه یا شخص یافت نشد");
                }
                var last = db.L<App_Attendance>().Where(r => r.Attendance_Customer_Ref == x.Attendance_Customer_Ref && r.Attendance_Branch_Ref == x.Attendance_Branch_Ref && r.Attendance_Date.Date == x.Attendance_Date.Date)
                    .OrderBy(r => r.Attendance_Date).LastOrDefault();
                bool inside = last != null && last.Attendance_Kind == 0;
                if (x.Attendance_Kind == 0 && inside)
                {
                    return Api.Fail("ورود شما قبلا در ساعت " + last.Attendance_Date.ToString("HH:mm") + " ثبت شده است");
                }
                if (x.Attendance_Kind == 1 && !inside)
                {
                    return Api.Fail("ابتدا ورود خود را ثبت نمایید");
                }
                x.Attendance_Duration = x.Attendance_Kind == 1 ? (int)(x.Attendance_Date - last.Attendance_Date).TotalSeconds : 0;
                db.Add(x);
                return x.Attendance_ID.ToString();
            });
            a.Get(C + "SelectAllAppAttendance", c =>
            {
                var day = Views.ParseDate(c.Q("adate"));
                return db.L<App_Attendance>().Where(x => x.Attendance_Branch_Ref == c.L("branchId") && x.Attendance_Customer_Ref == c.L("customerId")
                        && (day == null || x.Attendance_Date.Date == day))
                    .OrderBy(x => x.Attendance_Date).Select(x => Check(db, x)).ToList();
            });

            a.Put(C + "ConfirmPayment", c =>
            {
                var p = db.Get<PersonelPayment>(c.L("paymentId"));
                if (p == null || (c.Q("confirm") != "1" && c.Q("confirm") != "2"))
                {
                    return Api.Fail("فیش حقوقی یافت نشد");
                }
                if (c.Q("confirm") == "2" && (c.Q("description") == "no" || string.IsNullOrWhiteSpace(c.Q("description"))))
                {
                    return Api.Fail("علت عدم تایید را وارد نمایید");
                }
                p.PersonelPayments_TeacherConfirmed = byte.Parse(c.Q("confirm"));
                if (c.Q("description") != "no")
                {
                    p.PersonelPayments_Description = c.Q("description");
                }
                return "1";
            });
        }

        public static App_Attendance Check(Store db, App_Attendance x) => Store.As<App_Attendance>(x, db.Get<Pub_Customer>(x.Attendance_Customer_Ref), db.Get<Pub_Branch>(x.Attendance_Branch_Ref));

        // Branch ids of the customers with this national code in the company; kind "1" student, "2" teacher, "no" any.
        static System.Collections.Generic.IEnumerable<long> Memberships(Store db, Ctx c, string kind)
        {
            var ids = db.L<Pub_Customer>().Where(x => x.Customer_NCode == c.Q("username") && x.Customer_Company_Ref == c.L("companyId")).Select(x => x.Customer_ID).ToList();
            return db.L<Pub_CustomerBranchRel>().Where(r => ids.Contains(r.CustomerBranchRel_Customer_Ref) && (kind == "no" || r.CustomerBranchRel_Kind.ToString() == kind)).Select(r => r.CustomerBranchRel_Branch_Ref).Distinct();
        }
    }
}
