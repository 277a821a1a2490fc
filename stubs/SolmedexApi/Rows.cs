// Stand-in for the institute's server: the store's own tables (where the app has no table class) and the views built from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;

namespace SolmedexApi
{
    public class AppModules { public long Company_ID { get; set; } public string Admin { get; set; } public string Teacher { get; set; } public string Personel { get; set; } public string Student { get; set; } }
    public class Sms { public long Sms_ID { get; set; } public string Sms_Mobile { get; set; } public string Sms_Text { get; set; } }
    public class Edu_Term { public long Term_ID { get; set; } public string Term_Name { get; set; } public DateTime Term_BeginDate { get; set; } }
    public class Edu_CourseGroup { public long CourseGroup_ID { get; set; } public long CourseGroup_Department_Ref { get; set; } public string CourseGroup_Name { get; set; } }
    public class Edu_Course { public long Course_ID { get; set; } public long Course_CourseGroup_Ref { get; set; } public string Course_Name { get; set; } public decimal Course_Salary { get; set; } public decimal Course_SalaryPerSession { get; set; } public int Course_SessionCount { get; set; } public int? Course_Duration { get; set; } public string Course_Description { get; set; } public bool Course_Waiting { get; set; } }
    public class Edu_Class { public long Class_ID { get; set; } public long Class_Branch_Ref { get; set; } public long Class_Department_Ref { get; set; } public long Class_Term_Ref { get; set; } public long Class_Course_Ref { get; set; } public long Class_Teacher_Ref { get; set; } public long? Class_Exam_Ref { get; set; } public string ClassType_Name { get; set; } public string Class_Title { get; set; } public string Class_Property { get; set; } public int Class_Capacity { get; set; } public int Class_SessionCount { get; set; } public int Class_SalaryType { get; set; } public decimal Class_Salary { get; set; } public decimal Class_SessionSalary { get; set; } public decimal Class_TeacherPayment { get; set; } public int Class_TeacherPaymentType { get; set; } public DateTime? Class_BeginDate { get; set; } public DateTime? Class_ExamDate { get; set; } public DateTime? Class_EndDate { get; set; } public bool Class_StudentShow { get; set; } public bool Class_Online { get; set; } }
    public class Edu_ClassTime { public long ClassTime_ID { get; set; } public long ClassTime_Class_Ref { get; set; } public byte ClassTime_Day { get; set; } public string ClassTime_BeginTime { get; set; } public string ClassTime_EndTime { get; set; } public long? ClassTime_Room_Ref { get; set; } }
    public class Edu_ClassSessions { public long ClassSessions_ID { get; set; } public long ClassSessions_Class_Ref { get; set; } public long? ClassSessions_Room_Ref { get; set; } public int ClassSessions_No { get; set; } public DateTime ClassSessions_Date { get; set; } public string ClassSessions_BeginTime { get; set; } public string ClassSessions_EndTime { get; set; } public bool ClassSessions_TeacherConfirmed { get; set; } }
    public class Edu_SessionConfirm { public long SessionConfirm_ID { get; set; } public long SessionConfirm_Session_Ref { get; set; } public long SessionConfirm_Customer_Ref { get; set; } public bool SessionConfirm_Confirmed { get; set; } }
    public class Edu_ClassStuffRel { public long ClassStuffRel_ID { get; set; } public long ClassStuffRel_Class_Ref { get; set; } public byte ClassStuffRel_Type { get; set; } public decimal ClassStuffRel_Price { get; set; } public string Stuff_Name { get; set; } public bool Stuff_Checked { get; set; } }
    public class Edu_OnlineClass { public long OnlineClass_ID { get; set; } public long OnlineClass_Class_Ref { get; set; } public string OnlineClass_Title { get; set; } public string OnlineClass_Url { get; set; } public int OnlineClass_Status { get; set; } }
    public class Edu_Registration { public long Registration_ID { get; set; } public long Registration_Class_Ref { get; set; } public long Registration_Student_Ref { get; set; } public DateTime Registration_RegDate { get; set; } public decimal Registration_Salary { get; set; } public int Registration_SessionCount { get; set; } public decimal Registration_Stuff { get; set; } public decimal Registration_FinalSalary { get; set; } public decimal Registration_OrgSalary { get; set; } public bool Registration_Canceled { get; set; } public long? Registration_Exam_Ref { get; set; } public double Registration_Score { get; set; } public string Registration_Condition { get; set; } public bool Registration_Ok { get; set; } }
    public class Edu_Attendance { public long Attendance_ID { get; set; } public long Attendance_ClassSessions_Ref { get; set; } public long Attendance_Registration_Ref { get; set; } public byte Attendance_Status { get; set; } public string Attendance_Deferment { get; set; } public string Attendance_Description { get; set; } public string Attendance_SmallDesc { get; set; } }
    public class Edu_Exam { public long Exam_ID { get; set; } public long Exam_Company_Ref { get; set; } public long Exam_Department_Ref { get; set; } public string Exam_Name { get; set; } public double Exam_PassScore { get; set; } }
    public class Edu_Score { public long Score_ID { get; set; } public long Score_Registration_Ref { get; set; } public long Score_FreeExamDtl_Ref { get; set; } public long Score_Exam_Ref { get; set; } public long Score_ExamScore_Ref { get; set; } public double Score_Score { get; set; } }
    public class Edu_FreeExamSession { public long FreeExamSession_ID { get; set; } public long FreeExamSession_FreeExam_Ref { get; set; } public DateTime FreeExamSession_Date { get; set; } public string FreeExamSession_BeginTime { get; set; } public string FreeExamSession_EndTime { get; set; } public int FreeExamSession_Capacity { get; set; } }
    public class Edu_CertificateIssue { public long CertificateIssue_ID { get; set; } public long CertificateIssue_Customer_Ref { get; set; } public long CertificateIssue_Branch_Ref { get; set; } public long? CertificateIssue_Registration_Ref { get; set; } public string Certificate_Name { get; set; } public DateTime CertificateIssue_Date { get; set; } public decimal CertificateIssue_Price { get; set; } public string CertificateIssue_PDFFile { get; set; } }
    public class Csh_Gateway { public long Gateway_ID { get; set; } public long Gateway_Branch_Ref { get; set; } public string Gateway_Name { get; set; } }
    public class Csh_OnlinePayment { public long OnlinePayment_ID { get; set; } public long OnlinePayment_OrderID { get; set; } public long OnlinePayment_Customer_Ref { get; set; } public long OnlinePayment_Branch_Ref { get; set; } public long OnlinePayment_Gateway_Ref { get; set; } public decimal OnlinePayment_Amount { get; set; } public bool OnlinePayment_Confirmed { get; set; } public string OnlinePayment_BankRef { get; set; } }

    // Rows joined into the app's views, with the sums and states computed from the store.
    public static class Views
    {
        static readonly PersianCalendar Pc = new PersianCalendar();
        static readonly string[] Days = { "", "شنبه", "یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه" };

        public static string Fa(DateTime d) => $"{Pc.GetYear(d)}/{Pc.GetMonth(d):00}/{Pc.GetDayOfMonth(d):00}";
        public static string FaMonthDay(DateTime d) => $"{Pc.GetMonth(d):00}/{Pc.GetDayOfMonth(d):00}";
        public static byte DayNo(DateTime d) => (byte)((int)d.DayOfWeek == 6 ? 1 : (int)d.DayOfWeek + 2);
        public static string DayName(int day) => day >= 1 && day <= 7 ? Days[day] : "";
        public static bool Any(long filter, long v) => filter == 0 || filter == v;
        public static object Of<T>(T row, Func<T, object> view) => row == null ? null : view(row);

        public static DateTime? ParseDate(string s)
        {
            return DateTime.TryParseExact(s, new[] { "yyyyMMddHHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : (DateTime?)null;
        }

        public static IEnumerable<T> Page<T>(IEnumerable<T> rows, Ctx c)
        {
            int size = (int)Math.Max(1, c.L("rowCount"));
            return rows.Skip((int)(Math.Max(1, c.L("pageNo")) - 1) * size).Take(size);
        }

        // The names of a login's Guid as {prefix}User_FName/LName (an institute user) or {prefix}Customer_FName/LName; null when nobody has it.
        public static Dictionary<string, object> Named(Store db, Guid? id, string prefix = "")
        {
            var u = db.L<Pub_User>().FirstOrDefault(x => x.User_UserID == id);
            var c = db.L<Pub_Customer>().FirstOrDefault(x => x.Customer_UserID == id);
            string kind = u != null ? "User_" : "Customer_";
            return u == null && c == null ? null : new Dictionary<string, object> { [prefix + kind + "FName"] = u?.User_FName ?? c.Customer_FName, [prefix + kind + "LName"] = u?.User_LName ?? c.Customer_LName };
        }

        public static object Teacher(Store db, long customerId)
        {
            var t = db.Get<Pub_Customer>(customerId);
            return t == null ? null : new { Teacher_FName = t.Customer_FName, Teacher_LName = t.Customer_LName, Teacher_UserID = t.Customer_UserID };
        }

        public static object Student(Store db, long customerId)
        {
            var s = db.Get<Pub_Customer>(customerId);
            return s == null ? null : new { Student_FName = s.Customer_FName, Student_LName = s.Customer_LName, Student_NCode = s.Customer_NCode, Student_Picture = s.Customer_Picture, Student_UserID = s.Customer_UserID, Student_Code = s.Customer_ID.ToString() };
        }

        // 0 running, 1 not started, 2 finished
        public static int Status(Edu_Class c)
        {
            if (c.Class_EndDate != null && c.Class_EndDate.Value.Date < DateTime.Today)
            {
                return 2;
            }
            return c.Class_BeginDate != null && c.Class_BeginDate.Value.Date > DateTime.Today ? 1 : 0;
        }

        public static object[] ClassJoins(Store db, Edu_Class c)
        {
            if (c == null)
            {
                return new object[0];
            }
            var course = db.Get<Edu_Course>(c.Class_Course_Ref);
            return new object[] { c, course, db.Get<Edu_CourseGroup>(course?.Course_CourseGroup_Ref ?? 0), db.Get<Edu_Term>(c.Class_Term_Ref), db.Get<Pub_Department>(c.Class_Department_Ref), db.Get<Pub_Branch>(c.Class_Branch_Ref), Teacher(db, c.Class_Teacher_Ref), db.Get<Edu_Exam>(c.Class_Exam_Ref ?? 0) };
        }

        public static int RegCount(Store db, long classId) => db.L<Edu_Registration>().Count(r => r.Registration_Class_Ref == classId && !r.Registration_Canceled);

        public static object Class(Store db, Edu_Class c) => Store.As("Classes", new object[] { new { IsOpen = Status(c) != 2 } }.Concat(ClassJoins(db, c)).ToArray());

        public static List<object> ClassTimes(Store db, long classId) => db.L<Edu_ClassTime>().Where(t => t.ClassTime_Class_Ref == classId).OrderBy(t => t.ClassTime_Day)
            .Select(t => Store.As("ClassTimes", new { Day_Name = DayName(t.ClassTime_Day) }, t, db.Get<Pub_Room>(t.ClassTime_Room_Ref ?? 0))).ToList();

        public static object Session(Store db, Edu_ClassSessions s, string type, long studentId = 0)
        {
            var c = db.Get<Edu_Class>(s.ClassSessions_Class_Ref);
            var room = db.Get<Pub_Room>(s.ClassSessions_Room_Ref ?? 0);
            var confirm = db.L<Edu_SessionConfirm>().FirstOrDefault(x => x.SessionConfirm_Session_Ref == s.ClassSessions_ID && x.SessionConfirm_Customer_Ref == studentId);
            var extra = new
            {
                ClassSessions_Day = DayNo(s.ClassSessions_Date),
                ClassSessions_StudentConfirmed = confirm?.SessionConfirm_Confirmed ?? false,
                ClassTeacherRel_Payment = c?.Class_TeacherPayment ?? 0,
                ClassTeacherRel_PaymentType = c?.Class_TeacherPaymentType ?? 0
            };
            return Store.As(type, new object[] { extra, s, room }.Concat(ClassJoins(db, c)).ToArray());
        }

        public static decimal Paid(Store db, Func<CashPaymentCredit, long?> refOf, long id) => db.L<CashPaymentCredit>().Where(p => refOf(p) == id).Sum(p => p.Payment_IsReturn ? -p.Payment_Price : p.Payment_Price);

        // a payment for no registration, waiting list, exam or certificate: money put into the credit
        public static bool ToCredit(CashPaymentCredit p) => p.Payment_Registration_Ref == null && p.Payment_WaitingList_Ref == null && p.Payment_ExamRegistration_Ref == null && p.Payment_CertificateRequest_Ref == null;

        // Credit of a customer in a branch: what was put in (online payments, deposits) less what was spent from it.
        public static decimal Credit(Store db, long customerId, long branchId)
        {
            var rows = db.L<CashPaymentCredit>().Where(p => p.Payment_Customer_Ref == customerId && Any(branchId, p.Payment_Branch_Ref));
            return rows.Where(p => p.Payment_Kind == 1 && ToCredit(p)).Sum(p => p.Payment_Price) - rows.Where(p => p.Payment_Kind == 2).Sum(p => p.Payment_Price);
        }

        public static CashPaymentCredit Payment(Store db, CashPaymentCredit p) => Store.As<CashPaymentCredit>(p, db.Get<Pub_Customer>(p.Payment_Customer_Ref), db.Get<Pub_Branch>(p.Payment_Branch_Ref));

        public static object Reg(Store db, Edu_Registration r, string type)
        {
            var c = db.Get<Edu_Class>(r.Registration_Class_Ref);
            decimal paid = Paid(db, p => p.Payment_Registration_Ref, r.Registration_ID);
            var ranked = db.L<Edu_Registration>().Where(x => x.Registration_Class_Ref == r.Registration_Class_Ref && !x.Registration_Canceled && x.Registration_Score > 0).OrderByDescending(x => x.Registration_Score).ToList();
            var extra = new
            {
                Registration_Paid = paid,
                Registration_Remain = Math.Max(0, r.Registration_FinalSalary - paid),
                Registration_Return = Math.Max(0, paid - r.Registration_FinalSalary),
                Registration_Condition = string.IsNullOrEmpty(r.Registration_Condition) ? "0" : r.Registration_Condition,
                RankInClass = ranked.IndexOf(r) + 1
            };
            return Store.As(type, new object[] { extra, r, Student(db, r.Registration_Student_Ref) }.Concat(ClassJoins(db, c)).ToArray());
        }

        // ScoresStudent rows of one exam for one registration (or free-exam registration), with the class's best and worst.
        public static List<ScoresStudent> Scores(Store db, long examId, Func<Edu_Score, bool> mine, Func<Edu_Score, bool> group)
        {
            var items = db.L<Edu_ExamScore>().Where(i => i.ExamScore_Exam_Ref == examId).OrderBy(i => i.ExamScore_Order).ToList();
            var result = new List<ScoresStudent>();
            foreach (var i in items)
            {
                var s = db.L<Edu_Score>().FirstOrDefault(x => x.Score_ExamScore_Ref == i.ExamScore_ID && mine(x));
                if (s == null)
                {
                    continue;
                }
                var all = db.L<Edu_Score>().Where(x => x.Score_ExamScore_Ref == i.ExamScore_ID && group(x)).Select(x => x.Score_Score).ToList();
                result.Add(Store.As<ScoresStudent>(s, i, new { MaxScore = all.Max(), RankInClass = all.Count(v => v > s.Score_Score) + 1 }));
            }
            return result;
        }

        // Pass code of an exam for a set of scores: "0" no final score yet, "1" passed, "2" failed.
        public static string PassCode(Store db, long examId, Func<Edu_Score, bool> mine)
        {
            var exam = db.Get<Edu_Exam>(examId);
            var final = db.L<Edu_ExamScore>().FirstOrDefault(i => i.ExamScore_Exam_Ref == examId && i.ExamScore_FinalScore);
            var s = final == null ? null : db.L<Edu_Score>().FirstOrDefault(x => x.Score_ExamScore_Ref == final.ExamScore_ID && mine(x));
            return s == null || exam == null ? "0" : s.Score_Score >= exam.Exam_PassScore ? "1" : "2";
        }

        public static object Waiting(Store db, WaitingList w)
        {
            decimal paid = Paid(db, p => p.Payment_WaitingList_Ref, w.WaitingList_ID);
            var course = db.Get<Edu_Course>(w.WaitingList_Course_Ref);
            return Store.As<WaitingList>(new { WaitingList_Remain = Math.Max(0, w.WaitingList_FinalSalary - paid) }, w, db.Get<Pub_Customer>(w.WaitingList_Student_Ref), Student(db, w.WaitingList_Student_Ref), course, db.Get<Edu_CourseGroup>(course?.Course_CourseGroup_Ref ?? 0), db.Get<Edu_Term>(w.WaitingList_Term_Ref), db.Get<Pub_Department>(w.WaitingList_Department_Ref), db.Get<Pub_Branch>(w.WaitingList_Branch_Ref));
        }

        public static int ExamRegCount(Store db, long freeExamId, long sessionId = 0) => db.L<FreeExamDetails>().Count(d => d.FreeExamDtl_FreeExam_Ref == freeExamId && !d.FreeExamDtl_Canceled && Any(sessionId, d.FreeExamDtl_FreeExamSession_Ref ?? 0));

        public static FreeExams FreeExam(Store db, FreeExams e)
        {
            return Store.As<FreeExams>(new { RegisteredCount = ExamRegCount(db, e.FreeExam_ID), FreeExam_SessionCount = db.L<Edu_FreeExamSession>().Count(s => s.FreeExamSession_FreeExam_Ref == e.FreeExam_ID) }, e, db.Get<Edu_Exam>(e.FreeExam_Exam_Ref), db.Get<Edu_Term>(e.FreeExam_Term_Ref));
        }

        public static FreeExamDetails ExamDtl(Store db, FreeExamDetails d)
        {
            var e = db.Get<FreeExams>(d.FreeExamDtl_FreeExam_Ref);
            var s = db.Get<Edu_FreeExamSession>(d.FreeExamDtl_FreeExamSession_Ref ?? 0);
            decimal paid = Paid(db, p => p.Payment_ExamRegistration_Ref, d.FreeExamDtl_ID);
            var extra = new { FreeExamDtl_Remain = Math.Max(0, d.FreeExamDtl_Salary - paid), FreeExamDtl_Ok = d.FreeExamDtl_Salary <= paid, Term_ID = e?.FreeExam_Term_Ref ?? 0 };
            return Store.As<FreeExamDetails>(extra, d, e == null ? null : FreeExam(db, e), s, db.Get<Pub_Customer>(d.FreeExamDtl_Customer_Ref), db.Get<Pub_Branch>(e?.FreeExam_Branch_Ref ?? 0));
        }

        public static object Certificate(Store db, Edu_CertificateIssue ci)
        {
            decimal paid = Paid(db, p => p.Payment_CertificateRequest_Ref, ci.CertificateIssue_ID);
            var reg = db.Get<Edu_Registration>(ci.CertificateIssue_Registration_Ref ?? 0);
            var cls = db.Get<Edu_Class>(reg?.Registration_Class_Ref ?? 0);
            var extra = new { CertificateIssue_Remain = Math.Max(0, ci.CertificateIssue_Price - paid), CertificateIssue_PDFFile = ci.CertificateIssue_PDFFile ?? "" };
            return Store.As("Edu_CertificateIssue", new object[] { extra, ci, db.Get<Pub_Customer>(ci.CertificateIssue_Customer_Ref) }.Concat(ClassJoins(db, cls)).ToArray());
        }

        public static Pub_Branch Branch(Store db, Pub_Branch b)
        {
            var rels = db.L<Pub_CustomerBranchRel>().Where(r => r.CustomerBranchRel_Branch_Ref == b.Branch_ID).ToList();
            var extra = new
            {
                City_Name = db.Get<Pub_City>(b.Branch_City_Ref ?? 0)?.City_Name,
                StudentCount = (long)rels.Where(r => r.CustomerBranchRel_Kind == 1).Select(r => r.CustomerBranchRel_Customer_Ref).Distinct().Count(),
                TeacherCount = (long)rels.Where(r => r.CustomerBranchRel_Kind == 2).Select(r => r.CustomerBranchRel_Customer_Ref).Distinct().Count(),
                CourseCount = (long)db.L<Edu_Class>().Where(c => c.Class_Branch_Ref == b.Branch_ID).Select(c => c.Class_Course_Ref).Distinct().Count(),
                RegisterCount = (long)db.L<Edu_Registration>().Count(r => !r.Registration_Canceled && db.Get<Edu_Class>(r.Registration_Class_Ref)?.Class_Branch_Ref == b.Branch_ID)
            };
            return Store.As<Pub_Branch>(extra, b);
        }

        public static List<Pub_Branch> BranchesOf(Store db, IEnumerable<long> ids) => db.L<Pub_Branch>().Where(b => ids.Contains(b.Branch_ID)).Select(b => Branch(db, b)).ToList();
    }
}
