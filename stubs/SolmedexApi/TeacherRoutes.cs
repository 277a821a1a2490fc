// Stand-in for the institute's server: /api/Teacher (a teacher's classes, sessions, attendance, scores, online rooms, salary statements, free times).
using System;
using System.Collections.Generic;
using System.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;

namespace SolmedexApi
{
    public static class TeacherRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;
            const string T = "/api/Teacher/";

            a.Get(T + "SelectAllDepartment", c => Classes(db, c).Select(x => x.Class_Department_Ref).Distinct().Select(id => db.Get<Pub_Department>(id)).Where(d => d != null).ToList());
            a.Get(T + "SelectAllTerm", c => Classes(db, c).Where(x => x.Class_Department_Ref == c.L("departmentId")).Select(x => x.Class_Term_Ref).Distinct()
                .Select(id => db.Get<Edu_Term>(id)).Where(t => t != null).OrderByDescending(t => t.Term_BeginDate).Select(t => Store.As("Edu_Term", t)).ToList());
            a.Get(T + "SelectAllClasses", c => Classes(db, c)
                .Where(x => Views.Any(c.L("departmentId"), x.Class_Department_Ref) && Views.Any(c.L("termId"), x.Class_Term_Ref) && (c.Q("status") == "" || Views.Status(x).ToString() == c.Q("status")))
                .OrderBy(x => x.Class_BeginDate).Select(x => Views.Class(db, x)).ToList());
            a.Get(T + "SelectClass", c => Views.Of(db.Get<Edu_Class>(c.L("classId")), x => Views.Class(db, x)));
            a.Get(T + "SelectClassTime", c => Views.ClassTimes(db, c.L("classId")));
            a.Get(T + "SelectAllClassSessions", c => Sessions(db, c.L("classId")).Select(s => Views.Session(db, s, "ClassSessions", c.MyCustomerId)).ToList());
            a.Get(T + "SelectAllTeacherClassSessions", c => Sessions(db, c.L("classId")).Where(s => db.Get<Edu_Class>(s.ClassSessions_Class_Ref)?.Class_Teacher_Ref == c.L("customerId"))
                .Select(s => Views.Session(db, s, "ClassSessions")).ToList());
            a.Get(T + "SelectTodaySessions", c =>
            {
                var mine = db.L<Edu_Class>().Where(x => x.Class_Teacher_Ref == c.L("customerId") && x.Class_Branch_Ref == c.L("branchId")).Select(x => x.Class_ID).ToList();
                return db.L<Edu_ClassSessions>().Where(s => mine.Contains(s.ClassSessions_Class_Ref) && s.ClassSessions_Date.Date == DateTime.Today).OrderBy(s => s.ClassSessions_BeginTime)
                    .Select(s => Views.Session(db, s, "ClassSessionsReport")).ToList();
            });
            a.Put(T + "SessionConfirm", c =>
            {
                var s = db.Get<Edu_ClassSessions>(c.L("sessionId"));
                if (s == null || db.Get<Edu_Class>(s.ClassSessions_Class_Ref)?.Class_Teacher_Ref != c.MyCustomerId)
                {
                    return Api.Fail("جلسه یافت نشد");
                }
                if (s.ClassSessions_Date.Date > DateTime.Today)
                {
                    return Api.Fail("این جلسه هنوز برگزار نشده است");
                }
                s.ClassSessions_TeacherConfirmed = c.Q("confirm") == "1";
                return "1";
            });

            a.Get(T + "SelectAllRegistration", c => db.L<Edu_Registration>().Where(r => r.Registration_Class_Ref == c.L("classId") && !r.Registration_Canceled)
                .OrderBy(r => db.Get<Pub_Customer>(r.Registration_Student_Ref)?.Customer_LName).Select(r => Views.Reg(db, r, "Registration")).ToList());
            a.Get(T + "SelectAttendanceList", c =>
            {
                var s = db.Get<Edu_ClassSessions>(c.L("sessionId"));
                return s == null || s.ClassSessions_Class_Ref != c.L("classId") ? new List<object>() : db.L<Edu_Registration>().Where(r => r.Registration_Class_Ref == s.ClassSessions_Class_Ref)
                    .Select(r => StudentRoutes.Attendance(db, s, r.Registration_ID)).Where(x => x != null).ToList();
            });
            a.Put(T + "SaveAttendance", c =>
            {
                var list = c.Body<List<Edu_Attendance>>() ?? new List<Edu_Attendance>();
                foreach (var at in list)
                {
                    var s = db.Get<Edu_ClassSessions>(at.Attendance_ClassSessions_Ref);
                    var r = db.Get<Edu_Registration>(at.Attendance_Registration_Ref);
                    if (s == null || r == null || r.Registration_Class_Ref != s.ClassSessions_Class_Ref || db.Get<Edu_Class>(s.ClassSessions_Class_Ref)?.Class_Teacher_Ref != c.MyCustomerId)
                    {
                        return Api.Fail("جلسه یا دانشپذیر یافت نشد");
                    }
                    if (s.ClassSessions_Date.Date > DateTime.Today)
                    {
                        return Api.Fail("شما مجاز به ثبت حضور و غیاب در تاریخ جاری و قبل از آن می باشید");
                    }
                    if (at.Attendance_Status < 1 || at.Attendance_Status > 4)
                    {
                        return Api.Fail("وضعیت حضور همه دانشپذیران را مشخص نمایید");
                    }
                }
                foreach (var at in list)
                {
                    var old = db.L<Edu_Attendance>().FirstOrDefault(x => x.Attendance_ClassSessions_Ref == at.Attendance_ClassSessions_Ref && x.Attendance_Registration_Ref == at.Attendance_Registration_Ref);
                    if (old == null)
                    {
                        db.Add(at);
                    }
                    else
                    {
                        Store.CopyInto(at, old, "Attendance_ID");
                    }
                }
                return "حضور و غیاب " + list.Count + " دانشپذیر ثبت شد";
            });

            a.Get(T + "SelectAllExam", c => db.L<Edu_Exam>().Where(e => e.Exam_Company_Ref == c.L("companyId") && Views.Any(c.L("departmentId"), e.Exam_Department_Ref)).Select(e => Store.As("Edu_Exam", e)).ToList());
            a.Get(T + "SelectAllEdu_ExamScore", c => db.L<Edu_ExamScore>().Where(i => i.ExamScore_Exam_Ref == c.L("examId")).OrderBy(i => i.ExamScore_Order).ToList());
            a.Get(T + "SelectAllEdu_Score", c =>
            {
                var regs = db.L<Edu_Registration>().Where(r => r.Registration_Class_Ref == c.L("classId")).Select(r => r.Registration_ID).ToList();
                return db.L<Edu_Score>().Where(s => regs.Contains(s.Score_Registration_Ref) && s.Score_Exam_Ref == c.L("examId"))
                    .Select(s => Store.As("Edu_Score", s, db.Get<Edu_ExamScore>(s.Score_ExamScore_Ref))).ToList();
            });
            a.Put(T + "SaveScores", c =>
            {
                var list = c.Body<List<Edu_Score>>() ?? new List<Edu_Score>();
                foreach (var s in list)
                {
                    var item = db.Get<Edu_ExamScore>(s.Score_ExamScore_Ref);
                    var r = db.Get<Edu_Registration>(s.Score_Registration_Ref);
                    if (item == null || r == null || db.Get<Edu_Class>(r.Registration_Class_Ref)?.Class_Teacher_Ref != c.MyCustomerId)
                    {
                        return Api.Fail("نمره یا دانشپذیر یافت نشد");
                    }
                    if (s.Score_Score < 0 || s.Score_Score > item.ExamScore_TopOfScore)
                    {
                        return Api.Fail("نمره " + item.ExamScore_Name + " باید بین ۰ و " + item.ExamScore_TopOfScore + " باشد");
                    }
                }
                foreach (var s in list)
                {
                    s.Score_Exam_Ref = db.Get<Edu_ExamScore>(s.Score_ExamScore_Ref).ExamScore_Exam_Ref;
                    var old = db.L<Edu_Score>().FirstOrDefault(x => (s.Score_ID != 0 && x.Score_ID == s.Score_ID) || (x.Score_Registration_Ref == s.Score_Registration_Ref && x.Score_ExamScore_Ref == s.Score_ExamScore_Ref));
                    if (old == null)
                    {
                        db.Add(s);
                    }
                    else
                    {
                        old.Score_Score = s.Score_Score;
                    }
                }
                foreach (var r in list.Select(s => db.Get<Edu_Registration>(s.Score_Registration_Ref)).Distinct().Where(r => r.Registration_Exam_Ref != null))
                {
                    var final = db.L<Edu_ExamScore>().FirstOrDefault(i => i.ExamScore_Exam_Ref == r.Registration_Exam_Ref && i.ExamScore_FinalScore);
                    var score = db.L<Edu_Score>().FirstOrDefault(x => final != null && x.Score_ExamScore_Ref == final.ExamScore_ID && x.Score_Registration_Ref == r.Registration_ID);
                    r.Registration_Score = score?.Score_Score ?? 0;
                    r.Registration_Condition = Views.PassCode(db, r.Registration_Exam_Ref.Value, x => x.Score_Registration_Ref == r.Registration_ID);
                }
                return list.Count + " نمره ثبت شد";
            });

            a.Get(T + "SelectAllOnlineClass", c => db.L<Edu_Class>().Where(x => x.Class_Teacher_Ref == c.L("customerId") && x.Class_Branch_Ref == c.L("branchId") && IsOnline(db, x)
                    && Views.Any(c.L("departmentId"), x.Class_Department_Ref) && Views.Any(c.L("termId"), x.Class_Term_Ref))
                .Select(x => Store.As<OnlineClass>(Views.ClassJoins(db, x))).ToList());
            a.Get(T + "SelectAllClassRoom", c => StudentRoutes.Rooms(db, c.L("classId")));
            a.Get(T + "GetClassRoomUrl", c => StudentRoutes.RoomUrl(db, c, true));

            a.Get(T + "GetTeacherStatistics", c => new Dictionary<string, int>
            {
                ["ClassCount"] = db.L<Edu_Class>().Count(x => x.Class_Teacher_Ref == c.L("customerId") && x.Class_Branch_Ref == c.L("branchId") && Views.Status(x) != 2),
                ["MsgCount"] = db.L<Pub_MessageUser>().Count(m => m.MessageUser_UserID == c.User.UserID && m.MessageUser_Company_Ref == c.L("companyId") && m.MessageUser_Folder == 1 && !m.MessageUser_Trash && !m.MessageUser_IsRead)
            });

            a.Get(T + "SelectAllPersonelPayment", c => db.L<PersonelPayment>().Where(p => p.PersonelPayments_Customer_Ref == c.L("customerId") && db.Get<Statements>(p.PersonelPayments_Statement_Ref)?.Statement_Branch_Ref == c.L("branchId"))
                .OrderByDescending(p => p.PersonelPayments_FromDate).Select(p =>
                {
                    decimal payable = db.L<PersonelPaymentsDetails>().Where(d => d.PersonelPaymentsDtl_PersonelPayments_Ref == p.PersonelPayments_ID).Sum(d => d.PremiumType_Effect == 1 ? d.PersonelPaymentsDtl_Price : d.PremiumType_Effect == 0 ? -d.PersonelPaymentsDtl_Price : 0);
                    return Store.As<PersonelPayment>(new { Payable = payable, Remained = payable - p.PricePaying }, p, db.Get<Pub_Customer>(p.PersonelPayments_Customer_Ref), db.Get<Statements>(p.PersonelPayments_Statement_Ref));
                }).ToList());
            a.Get(T + "SelectPersonelPaymentDetails", c => db.L<PersonelPaymentsDetails>().Where(d => d.PersonelPaymentsDtl_PersonelPayments_Ref == c.L("personelPaymentId")).ToList());

            a.Get(T + "SelectAllTeacherTime", c => db.L<Edu_TeacherTime>().Where(t => t.TeacherTime_Teacher_Ref == c.L("customerId")).OrderBy(t => t.TeacherTime_BeginDate).Select(t => Time(t)).ToList());
            a.Put(T + "InsertTeacherTime", c =>
            {
                var t = c.Body<Edu_TeacherTime>();
                if (t.TeacherTime_EndDate.Date < t.TeacherTime_BeginDate.Date || db.Get<Pub_Customer>(t.TeacherTime_Teacher_Ref) == null)
                {
                    return Api.Fail("تاریخ پایان باید بعد از تاریخ شروع باشد");
                }
                db.Add(t);
                return t.TeacherTime_ID.ToString();
            });
            a.Put(T + "UpdateTeacherTime", c =>
            {
                var t = c.Body<Edu_TeacherTime>();
                var old = db.Get<Edu_TeacherTime>(t.TeacherTime_ID);
                if (old == null || t.TeacherTime_EndDate.Date < t.TeacherTime_BeginDate.Date)
                {
                    return "تاریخ پایان باید بعد از تاریخ شروع باشد";
                }
                old.TeacherTime_BeginDate = t.TeacherTime_BeginDate;
                old.TeacherTime_EndDate = t.TeacherTime_EndDate;
                return "1";
            });
            a.Del(T + "DeleteTeacherTime", c =>
            {
                db.L<Edu_TeacherTimeDtl>().RemoveAll(d => d.TeacherTimeDtl_TeacherTime_Ref == c.L("timeId"));
                return db.Remove<Edu_TeacherTime>(c.L("timeId")) ? "1" : "زمان یافت نشد";
            });
            a.Get(T + "SelectAllTeacherTimeDtl", c => db.L<Edu_TeacherTimeDtl>().Where(d => d.TeacherTimeDtl_TeacherTime_Ref == c.L("timeId")).OrderBy(d => d.TeacherTimeDtl_Day).ThenBy(d => d.TeacherTimeDtl_BeginTime)
                .Select(d => Store.As<Edu_TeacherTimeDtl>(new { Day_Name = Views.DayName(d.TeacherTimeDtl_Day) }, d)).ToList());
            a.Put(T + "InsertTeacherTimeDtl", c =>
            {
                var d = c.Body<Edu_TeacherTimeDtl>();
                string error = DtlError(db, d);
                if (error != null)
                {
                    return Api.Fail(error);
                }
                db.Add(d);
                return d.TeacherTimeDtl_ID.ToString();
            });
            a.Put(T + "UpdateTeacherTimeDtl", c =>
            {
                var d = c.Body<Edu_TeacherTimeDtl>();
                var old = db.Get<Edu_TeacherTimeDtl>(d.TeacherTimeDtl_ID);
                string error = old == null ? "زمان یافت نشد" : DtlError(db, d);
                if (error != null)
                {
                    return error;
                }
                Store.CopyInto(d, old, "TeacherTimeDtl_ID", "TeacherTimeDtl_TeacherTime_Ref");
                return "1";
            });
            a.Del(T + "DeleteTeacherTimeDtl", c => db.Remove<Edu_TeacherTimeDtl>(c.L("timeDtlId")) ? "1" : "زمان یافت نشد");
        }

        static bool IsOnline(Store db, Edu_Class x) => x.Class_Online || db.L<Edu_OnlineClass>().Any(o => o.OnlineClass_Class_Ref == x.Class_ID);

        // the teacher's classes in the branch (online=1: only online ones)
        static IEnumerable<Edu_Class> Classes(Store db, Ctx c) => db.L<Edu_Class>().Where(x => x.Class_Teacher_Ref == c.L("customerId") && x.Class_Branch_Ref == c.L("branchId") && (c.Q("online") != "1" || IsOnline(db, x)));

        static IEnumerable<Edu_ClassSessions> Sessions(Store db, long classId) => db.L<Edu_ClassSessions>().Where(s => s.ClassSessions_Class_Ref == classId).OrderBy(s => s.ClassSessions_No);

        static object Time(Edu_TeacherTime t) => Store.As<Edu_TeacherTime>(new { TeacherTime_FaBeginDate = Views.Fa(t.TeacherTime_BeginDate), TeacherTime_FaEndDate = Views.Fa(t.TeacherTime_EndDate) }, t);

        static string DtlError(Store db, Edu_TeacherTimeDtl d)
        {
            if (db.Get<Edu_TeacherTime>(d.TeacherTimeDtl_TeacherTime_Ref) == null || d.TeacherTimeDtl_Day < 1 || d.TeacherTimeDtl_Day > 7)
            {
                return "روز هفته را انتخاب نمایید";
            }
            if (!TimeSpan.TryParse(d.TeacherTimeDtl_BeginTime, out var b) || !TimeSpan.TryParse(d.TeacherTimeDtl_EndTime, out var e) || e <= b)
            {
                return "ساعت پایان باید بعد از ساعت شروع باشد";
            }
            bool overlap = db.L<Edu_TeacherTimeDtl>().Any(x => x.TeacherTimeDtl_ID != d.TeacherTimeDtl_ID && x.TeacherTimeDtl_TeacherTime_Ref == d.TeacherTimeDtl_TeacherTime_Ref && x.TeacherTimeDtl_Day == d.TeacherTimeDtl_Day
                && TimeSpan.Parse(x.TeacherTimeDtl_BeginTime) < e && b < TimeSpan.Parse(x.TeacherTimeDtl_EndTime));
            return overlap ? "این ساعت با زمان دیگری در همان روز تداخل دارد" : null;
        }
    }
}
