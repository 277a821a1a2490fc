// Stand-in for the institute's server: /api/Student (registrations, waiting lists, credit and online payment, sessions, free exams, certificates).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;

namespace SolmedexApi
{
    public static class StudentRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;
            const string S = "/api/Student/";

            a.Get(S + "GetStudentDebtDemand", c =>
            {
                long cu = c.L("customerId"), br = c.L("branchId");
                decimal credit = Views.Credit(db, cu, br);
                decimal debt = Regs(db, cu, br).Sum(r => Math.Max(0, r.Registration_FinalSalary - Views.Paid(db, p => p.Payment_Registration_Ref, r.Registration_ID)))
                    + Waits(db, cu, br).Where(w => !w.WaitingList_Registered).Sum(w => Math.Max(0, w.WaitingList_FinalSalary - Views.Paid(db, p => p.Payment_WaitingList_Ref, w.WaitingList_ID)))
                    + Exams(db, cu, br).Sum(d => Math.Max(0, d.FreeExamDtl_Salary - Views.Paid(db, p => p.Payment_ExamRegistration_Ref, d.FreeExamDtl_ID)))
                    + db.L<Edu_CertificateIssue>().Where(x => x.CertificateIssue_Customer_Ref == cu && Views.Any(br, x.CertificateIssue_Branch_Ref)).Sum(x => Math.Max(0, x.CertificateIssue_Price - Views.Paid(db, p => p.Payment_CertificateRequest_Ref, x.CertificateIssue_ID)));
                return Store.As("CustomerDebtDemand", new { Result = debt - credit, Credit = credit });
            });
            a.Get(S + "GetStudentStatistics", c => new Dictionary<string, int>
            {
                ["RegisterCount"] = Regs(db, c.L("customerId"), c.L("branchId")).Count(),
                ["WaitCount"] = Waits(db, c.L("customerId"), c.L("branchId")).Count(w => !w.WaitingList_Registered)
            });

            a.Put(S + "InsertOnlinePay", c =>
            {
                var g = db.Get<Csh_Gateway>(c.L("gatewayId"));
                if (g == null || g.Gateway_Branch_Ref != c.L("branchId") || db.Get<Pub_Customer>(c.L("customerId")) == null)
                {
                    return Api.Fail("درگاه پرداخت یافت نشد");
                }
                if (!decimal.TryParse(c.Q("amount"), out var amount) || amount <= 0)
                {
                    return Api.Fail("مبلغ نامعتبر است");
                }
                var pay = db.Add(new Csh_OnlinePayment { OnlinePayment_Customer_Ref = c.L("customerId"), OnlinePayment_Branch_Ref = g.Gateway_Branch_Ref, OnlinePayment_Gateway_Ref = g.Gateway_ID, OnlinePayment_Amount = amount });
                pay.OnlinePayment_OrderID = 1000 + pay.OnlinePayment_ID;
                return pay.OnlinePayment_OrderID.ToString();
            });
            a.Get(S + "SelectOnlinePayment", c => Views.Of(db.L<Csh_OnlinePayment>().FirstOrDefault(x => x.OnlinePayment_OrderID == c.L("orderId")), p => Store.As("Csh_OnlinePayment", p, db.Get<Csh_Gateway>(p.OnlinePayment_Gateway_Ref))));
            a.Get(S + "SelectCreditPayments", c => db.L<CashPaymentCredit>().Where(p => p.Payment_Customer_Ref == c.L("customerId") && Views.Any(c.L("branchId"), p.Payment_Branch_Ref)
                    && (p.Payment_Kind == 2 || Views.ToCredit(p)))
                .OrderByDescending(p => p.Payment_Date).Select(p => Views.Payment(db, p)).ToList());
            a.Put(S + "PayFromCredit", c =>
            {
                long cu = c.L("customerId"), br = c.L("branchId"), id = c.L("id");
                var p = new CashPaymentCredit { Payment_Customer_Ref = cu, Payment_Branch_Ref = br, Payment_Date = DateTime.Now, Payment_Kind = 2, PaymentType_Name = "از اعتبار", Credit_Description = "پرداخت از اعتبار" };
                decimal remain = -1;
                switch (c.Q("kind"))
                {
                    case "reg":
                        var r = db.Get<Edu_Registration>(id);
                        p.Payment_Registration_Ref = r?.Registration_ID;
                        remain = r == null ? -1 : r.Registration_FinalSalary - Views.Paid(db, x => x.Payment_Registration_Ref, id);
                        break;
                    case "wait":
                        var w = db.Get<WaitingList>(id);
                        p.Payment_WaitingList_Ref = w?.WaitingList_ID;
                        remain = w == null ? -1 : w.WaitingList_FinalSalary - Views.Paid(db, x => x.Payment_WaitingList_Ref, id);
                        break;
                    case "exam":
                        var d = db.Get<FreeExamDetails>(id);
                        p.Payment_ExamRegistration_Ref = d?.FreeExamDtl_ID;
                        remain = d == null ? -1 : d.FreeExamDtl_Salary - Views.Paid(db, x => x.Payment_ExamRegistration_Ref, id);
                        break;
                    case "cert":
                        var ci = db.Get<Edu_CertificateIssue>(id);
                        p.Payment_CertificateRequest_Ref = ci?.CertificateIssue_ID;
                        remain = ci == null ? -1 : ci.CertificateIssue_Price - Views.Paid(db, x => x.Payment_CertificateRequest_Ref, id);
                        break;
                }
                if (remain < 0)
                {
                    return Api.Fail("مورد پرداخت یافت نشد");
                }
                if (!decimal.TryParse(c.Q("amount"), out var amount) || amount <= 0 || amount > remain)
                {
                    return Api.Fail("مبلغ باید بیشتر از صفر و حداکثر " + remain.ToString("N0") + " باشد");
                }
                if (amount > Views.Credit(db, cu, br))
                {
                    return Api.Fail("اعتبار شما کافی نیست");
                }
                p.Payment_Price = amount;
                db.Add(p);
                var reg = db.Get<Edu_Registration>(p.Payment_Registration_Ref ?? 0);
                if (reg != null)
                {
                    reg.Registration_Ok = true;
                }
                return p.Payment_ID.ToString();
            });

            a.Put(S + "InsertRegistration", c =>
            {
                var body = JObject.Parse(c.BodyText);
                var cls = db.Get<Edu_Class>(body["Basket"]?.Value<long?>("Class_ID") ?? 0);
                long cu = c.L("customerId");
                if (cls == null || !cls.Class_StudentShow || Views.Status(cls) == 2)
                {
                    return Api.Fail("کلاس مورد نظر برای ثبت نام باز نیست");
                }
                var setting = db.L<Por_RegSetting>().FirstOrDefault(x => x.RegSetting_Branch_Ref == cls.Class_Branch_Ref);
                if (setting == null || setting.RegSetting_BeginDate > DateTime.Now || setting.RegSetting_EndDate < DateTime.Now)
                {
                    return Api.Fail("زمان ثبت نام به پایان رسیده است");
                }
                if (db.L<Edu_Registration>().Any(r => r.Registration_Class_Ref == cls.Class_ID && r.Registration_Student_Ref == cu && !r.Registration_Canceled))
                {
                    return Api.Fail("شما قبلا در این کلاس ثبت نام کرده اید");
                }
                if (Views.RegCount(db, cls.Class_ID) >= cls.Class_Capacity)
                {
                    return Api.Fail("ظرفیت این کلاس تکمیل شده است");
                }
                int count = cls.Class_SalaryType >= 3 ? cls.Class_SessionCount : cls.Class_SalaryType == 2 ? 1 : 0;
                decimal salary = cls.Class_SalaryType >= 2 ? cls.Class_SessionSalary * Math.Max(1, count) : cls.Class_Salary;
                decimal stuff = 0;
                foreach (var s in (body["StuffList"] as JArray ?? new JArray()))
                {
                    var st = db.Get<Edu_ClassStuffRel>(s.Value<long>("ClassStuffRel_ID"));
                    if (st != null && st.ClassStuffRel_Class_Ref == cls.Class_ID)
                    {
                        stuff += st.ClassStuffRel_Price * Math.Max(1, s.Value<int?>("StuffCount") ?? 1);
                    }
                }
                var reg = db.Add(new Edu_Registration
                {
                    Registration_Class_Ref = cls.Class_ID, Registration_Student_Ref = cu, Registration_RegDate = DateTime.Now,
                    Registration_Salary = salary, Registration_SessionCount = count, Registration_OrgSalary = salary,
                    Registration_Stuff = stuff, Registration_FinalSalary = salary + stuff, Registration_Exam_Ref = cls.Class_Exam_Ref, Registration_Condition = "0",
                    Registration_Ok = salary + stuff <= 0
                });
                if (!db.L<Pub_CustomerBranchRel>().Any(r => r.CustomerBranchRel_Customer_Ref == cu && r.CustomerBranchRel_Branch_Ref == cls.Class_Branch_Ref && r.CustomerBranchRel_Kind == 1))
                {
                    db.Add(new Pub_CustomerBranchRel { CustomerBranchRel_Customer_Ref = cu, CustomerBranchRel_Branch_Ref = cls.Class_Branch_Ref, CustomerBranchRel_Kind = 1 });
                }
                return reg.Registration_ID.ToString();
            });
            a.Get(S + "SelectRegistrationPrices", c => Views.Of(db.Get<Edu_Registration>(c.L("regId")), r => Views.Reg(db, r, "RegistrationPrices")));
            a.Get(S + "SelectAllRegistration", c => Regs(db, c.L("customerId"), c.L("branchId")).OrderByDescending(r => r.Registration_RegDate).Select(r => Views.Reg(db, r, "Registration")).ToList());
            a.Get(S + "GetRegistration", c => Views.Of(db.Get<Edu_Registration>(c.L("regId")), r => Views.Reg(db, r, "RegistrationStudent")));
            a.Get(S + "SelectRegPayments", c => Payments(db, p => p.Payment_Registration_Ref == c.L("regId")));
            a.Get(S + "SelectRegAttendance", c =>
            {
                var r = db.Get<Edu_Registration>(c.L("regId"));
                return db.L<Edu_ClassSessions>().Where(s => r != null && s.ClassSessions_Class_Ref == r.Registration_Class_Ref && s.ClassSessions_Date.Date <= DateTime.Today).OrderBy(s => s.ClassSessions_Date)
                    .Select(s => Attendance(db, s, r.Registration_ID)).Where(x => x != null).ToList();
            });
            a.Get(S + "SelectRegFinalScores", c => Views.Of(db.Get<Edu_Registration>(c.L("regId")), r => RegScores(db, r, r.Registration_Exam_Ref ?? 0)) ?? new List<ScoresStudent>());
            a.Get(S + "SelectRegOtherExam", c =>
            {
                var r = db.Get<Edu_Registration>(c.L("regId"));
                return db.L<Edu_Score>().Where(s => r != null && s.Score_Registration_Ref == r.Registration_ID && s.Score_Exam_Ref != r.Registration_Exam_Ref).Select(s => s.Score_Exam_Ref).Distinct()
                    .Select(id => db.Get<Edu_Exam>(id)).Where(e => e != null).Select(e => Store.As("Edu_Exam", e)).ToList();
            });
            a.Get(S + "SelectRegScores", c => Views.Of(db.Get<Edu_Registration>(c.L("regId")), r => RegScores(db, r, c.L("examId"))) ?? new List<ScoresStudent>());
            a.Get(S + "GetExamStatus", c => Views.PassCode(db, c.L("examId"), s => s.Score_Registration_Ref == c.L("regId")));
            a.Get(S + "SelectClassTimeWithRegID", c => Views.ClassTimes(db, db.Get<Edu_Registration>(c.L("regId"))?.Registration_Class_Ref ?? 0));
            a.Get(S + "SelectAllOnlineClass", c => Regs(db, c.L("customerId"), c.L("branchId"))
                .Where(r => db.Get<Edu_Class>(r.Registration_Class_Ref)?.Class_Online == true || db.L<Edu_OnlineClass>().Any(o => o.OnlineClass_Class_Ref == r.Registration_Class_Ref))
                .Select(r => Views.Reg(db, r, "RegistrationStudent")).ToList());
            a.Get(S + "SelectAllClassRoom", c => Rooms(db, c.L("classId")));
            a.Get(S + "GetClassRoomUrl", c => RoomUrl(db, c, false));

            a.Get(S + "SelectTodaySessions", c =>
            {
                var classes = Regs(db, c.L("customerId"), c.L("branchId")).Select(r => r.Registration_Class_Ref).ToList();
                return db.L<Edu_ClassSessions>().Where(s => classes.Contains(s.ClassSessions_Class_Ref) && s.ClassSessions_Date.Date == DateTime.Today).OrderBy(s => s.ClassSessions_BeginTime)
                    .Select(s => Views.Session(db, s, "ClassSessionStudents", c.L("customerId"))).ToList();
            });
            a.Put(S + "SessionConfirm", c =>
            {
                var s = db.Get<Edu_ClassSessions>(c.L("sessionId"));
                long cu = c.MyCustomerId;
                if (s == null || !db.L<Edu_Registration>().Any(r => r.Registration_Class_Ref == s.ClassSessions_Class_Ref && r.Registration_Student_Ref == cu && !r.Registration_Canceled))
                {
                    return Api.Fail("جلسه یافت نشد");
                }
                if (s.ClassSessions_Date.Date > DateTime.Today)
                {
                    return Api.Fail("این جلسه هنوز برگزار نشده است");
                }
                var row = db.L<Edu_SessionConfirm>().FirstOrDefault(x => x.SessionConfirm_Session_Ref == s.ClassSessions_ID && x.SessionConfirm_Customer_Ref == cu)
                    ?? db.Add(new Edu_SessionConfirm { SessionConfirm_Session_Ref = s.ClassSessions_ID, SessionConfirm_Customer_Ref = cu });
                row.SessionConfirm_Confirmed = c.Q("confirm") == "1";
                return "1";
            });

            a.Get(S + "SelectAllWaitingList", c => Waits(db, c.L("customerId"), c.L("branchId")).OrderByDescending(w => w.WaitingList_RegDate).Select(w => Views.Waiting(db, w)).ToList());
            a.Get(S + "SelectWaitingList", c => Views.Of(db.Get<WaitingList>(c.L("waitingId")), w => Views.Waiting(db, w)));
            a.Get(S + "SelectWaitPayments", c => Payments(db, p => p.Payment_WaitingList_Ref == c.L("waitingId")));
            a.Put(S + "InsertWaiting", c =>
            {
                var w = c.Body<WaitingList>();
                w.WaitingList_Student_Ref = c.L("customerId");
                var course = db.Get<Edu_Course>(w.WaitingList_Course_Ref);
                var setting = db.L<Por_WaitSetting>().FirstOrDefault(x => x.WaitSetting_Branch_Ref == w.WaitingList_Branch_Ref);
                if (course == null || db.Get<Edu_Term>(w.WaitingList_Term_Ref) == null || db.Get<Pub_Customer>(w.WaitingList_Student_Ref) == null)
                {
                    return Api.Fail("دوره یا ترم مشخص نیست");
                }
                if (setting == null || setting.WaitSetting_BeginDate > DateTime.Now || setting.WaitSetting_EndDate < DateTime.Now)
                {
                    return Api.Fail("زمان پیش ثبت نام به پایان رسیده است");
                }
                if (db.L<WaitingList>().Any(x => x.WaitingList_Student_Ref == w.WaitingList_Student_Ref && x.WaitingList_Course_Ref == w.WaitingList_Course_Ref && x.WaitingList_Term_Ref == w.WaitingList_Term_Ref && !x.WaitingList_Canceled))
                {
                    return Api.Fail("شما قبلا در این دوره و ترم پیش ثبت نام کرده اید");
                }
                w.WaitingList_Salary = course.Course_Salary;
                w.WaitingList_SessionSalary = course.Course_SalaryPerSession;
                w.WaitingList_SessionCount = course.Course_SessionCount;
                w.WaitingList_FinalSalary = course.Course_Salary > 0 ? course.Course_Salary : course.Course_SalaryPerSession * course.Course_SessionCount;
                w.WaitingList_Department_Ref = db.Get<Edu_CourseGroup>(course.Course_CourseGroup_Ref)?.CourseGroup_Department_Ref ?? w.WaitingList_Department_Ref;
                w.WaitingList_RegDate = DateTime.Now;
                w.WaitingList_Registered = false;
                w.WaitingList_Canceled = false;
                db.Add(w);
                return w.WaitingList_ID.ToString();
            });

            a.Put(S + "RegisterExam", c =>
            {
                long cu = c.L("customerId");
                var session = c.Q("kind") == "session" ? db.Get<Edu_FreeExamSession>(c.L("id")) : null;
                var exam = db.Get<FreeExams>(session?.FreeExamSession_FreeExam_Ref ?? (c.Q("kind") == "exam" ? c.L("id") : 0));
                if (exam == null || exam.FreeExam_Branch_Ref != c.L("branchId"))
                {
                    return Api.Fail("آزمون یافت نشد");
                }
                var setting = db.L<Por_FreeExamSetting>().FirstOrDefault(x => x.FreeExamSetting_Branch_Ref == exam.FreeExam_Branch_Ref);
                if (setting == null || setting.FreeExamSetting_BeginDate > DateTime.Now || setting.FreeExamSetting_EndDate < DateTime.Now)
                {
                    return Api.Fail("زمان ثبت نام آزمون به پایان رسیده است");
                }
                if (db.L<FreeExamDetails>().Any(d => d.FreeExamDtl_FreeExam_Ref == exam.FreeExam_ID && d.FreeExamDtl_Customer_Ref == cu && !d.FreeExamDtl_Canceled))
                {
                    return Api.Fail("شما قبلا در این آزمون ثبت نام کرده اید");
                }
                if (db.L<Edu_FreeExamSession>().Any(s => s.FreeExamSession_FreeExam_Ref == exam.FreeExam_ID) && session == null)
                {
                    return Api.Fail("یک نوبت آزمون را انتخاب نمایید");
                }
                if (Views.ExamRegCount(db, exam.FreeExam_ID) >= exam.FreeExam_Capacity || (session != null && Views.ExamRegCount(db, exam.FreeExam_ID, session.FreeExamSession_ID) >= session.FreeExamSession_Capacity))
                {
                    return Api.Fail("ظرفیت آزمون تکمیل شده است");
                }
                if ((session?.FreeExamSession_Date ?? exam.FreeExam_Date ?? DateTime.MaxValue).Date < DateTime.Today)
                {
                    return Api.Fail("زمان برگزاری آزمون گذشته است");
                }
                var d = db.Add(new FreeExamDetails { FreeExamDtl_FreeExam_Ref = exam.FreeExam_ID, FreeExamDtl_Customer_Ref = cu, FreeExamDtl_FreeExamSession_Ref = session?.FreeExamSession_ID, FreeExamDtl_Date = DateTime.Now, FreeExamDtl_Salary = exam.FreeExam_Price, FreeExamDtl_Ok = exam.FreeExam_Price <= 0 });
                return d.FreeExamDtl_ID.ToString();
            });
            a.Get(S + "SelectAllFreeExamDetails", c => Exams(db, c.L("customerId"), c.L("branchId"))
                .OrderByDescending(d => d.FreeExamDtl_Date).Select(d => Views.ExamDtl(db, d)).ToList());
            a.Get(S + "SelectFreeExamDetails", c => Views.Of(db.Get<FreeExamDetails>(c.L("freeExamDtlId")), d => Views.ExamDtl(db, d)));
            a.Get(S + "SelectExamPayments", c => Payments(db, p => p.Payment_ExamRegistration_Ref == c.L("freeExamDtlId")));
            a.Get(S + "SelectFreeExamScores", c =>
            {
                var exam = db.Get<FreeExams>(c.L("freeExamId"));
                return exam == null ? new List<ScoresStudent>() : Views.Scores(db, exam.FreeExam_Exam_Ref, s => s.Score_FreeExamDtl_Ref == c.L("freeExamDtlId"),
                    s => db.Get<FreeExamDetails>(s.Score_FreeExamDtl_Ref)?.FreeExamDtl_FreeExam_Ref == exam.FreeExam_ID);
            });
            a.Get(S + "SelectFreeExamCondition", c =>
            {
                var d = db.Get<FreeExamDetails>(c.L("freeExamDtlId"));
                var exam = db.Get<FreeExams>(d?.FreeExamDtl_FreeExam_Ref ?? 0);
                return exam == null ? "0" : Views.PassCode(db, exam.FreeExam_Exam_Ref, s => s.Score_FreeExamDtl_Ref == d.FreeExamDtl_ID);
            });

            a.Get(S + "SelectAllCertificateIssue", c => db.L<Edu_CertificateIssue>().Where(x => x.CertificateIssue_Customer_Ref == c.L("customerId") && Views.Any(c.L("branchId"), x.CertificateIssue_Branch_Ref))
                .OrderByDescending(x => x.CertificateIssue_Date).Select(x => Views.Certificate(db, x)).ToList());
            a.Get(S + "SelectCertificateIssue", c => Views.Of(db.Get<Edu_CertificateIssue>(c.L("certificateIssueId")), x => Views.Certificate(db, x)));
        }

        public static IEnumerable<Edu_Registration> Regs(Store db, long customerId, long branchId) => db.L<Edu_Registration>()
            .Where(r => r.Registration_Student_Ref == customerId && !r.Registration_Canceled && Views.Any(branchId, db.Get<Edu_Class>(r.Registration_Class_Ref)?.Class_Branch_Ref ?? 0));

        static List<CashPaymentCredit> Payments(Store db, Func<CashPaymentCredit, bool> of) => db.L<CashPaymentCredit>().Where(of).OrderBy(p => p.Payment_Date).Select(p => Views.Payment(db, p)).ToList();

        static IEnumerable<WaitingList> Waits(Store db, long customerId, long branchId) => db.L<WaitingList>().Where(w => w.WaitingList_Student_Ref == customerId && !w.WaitingList_Canceled && Views.Any(branchId, w.WaitingList_Branch_Ref));

        static IEnumerable<FreeExamDetails> Exams(Store db, long customerId, long branchId) => db.L<FreeExamDetails>()
            .Where(d => d.FreeExamDtl_Customer_Ref == customerId && !d.FreeExamDtl_Canceled && Views.Any(branchId, db.Get<FreeExams>(d.FreeExamDtl_FreeExam_Ref)?.FreeExam_Branch_Ref ?? 0));

        static List<ScoresStudent> RegScores(Store db, Edu_Registration r, long examId) => Views.Scores(db, examId, s => s.Score_Registration_Ref == r.Registration_ID,
            s => db.Get<Edu_Registration>(s.Score_Registration_Ref)?.Registration_Class_Ref == r.Registration_Class_Ref);

        // One attendance row of a registration at a session (with the session's number, date and day), or null when none was taken.
        public static object Attendance(Store db, Edu_ClassSessions s, long regId)
        {
            var at = db.L<Edu_Attendance>().FirstOrDefault(x => x.Attendance_ClassSessions_Ref == s.ClassSessions_ID && x.Attendance_Registration_Ref == regId);
            if (at == null)
            {
                return null;
            }
            return Store.As("Attendance", at, Views.Session(db, s, "ClassSessions"));
        }

        public static List<object> Rooms(Store db, long classId) => db.L<Edu_OnlineClass>().Where(o => o.OnlineClass_Class_Ref == classId)
            .Select(o => Store.As("Edu_OnlineClass", o)).ToList();

        // The room's link for this person, or the reason there is none.
        public static object RoomUrl(Store db, Ctx c, bool host)
        {
            var room = db.Get<Edu_OnlineClass>(c.L("onlineClassId"));
            var cls = db.Get<Edu_Class>(room?.OnlineClass_Class_Ref ?? 0);
            var cu = db.Get<Pub_Customer>(c.L("customerId"));
            if (room == null || cls == null || cu == null)
            {
                return Api.Fail("کلاس آنلاین یافت نشد", 404);
            }
            if (room.OnlineClass_Status == 0)
            {
                return Api.Fail("کلاس آنلاین فعال نمی باشد");
            }
            bool member = host ? cls.Class_Teacher_Ref == cu.Customer_ID : db.L<Edu_Registration>().Any(r => r.Registration_Class_Ref == cls.Class_ID && r.Registration_Student_Ref == cu.Customer_ID && !r.Registration_Canceled);
            if (!member)
            {
                return Api.Fail("شما عضو این کلاس نیستید");
            }
            var branch = db.Get<Pub_Branch>(cls.Class_Branch_Ref);
            if (!host && branch != null && branch.Branch_OnlineClassPreventDebtor && Regs(db, cu.Customer_ID, branch.Branch_ID).Any(r => r.Registration_FinalSalary > Views.Paid(db, p => p.Payment_Registration_Ref, r.Registration_ID)))
            {
                return Api.Fail("به علت بدهی ورود به کلاس آنلاین امکان پذیر نیست");
            }
            return room.OnlineClass_Url + (room.OnlineClass_Url.Contains("?") ? "&" : "?") + "role=" + (host ? "host" : "student") + "&user=" + cu.Customer_NCode;
        }
    }
}
