// Stand-in for the institute's server: /api/Admin (figures of the branches, the registration chart, check-in reports).
using System;
using System.Collections.Generic;
using System.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;

namespace SolmedexApi
{
    public static class AdminRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;
            const string A = "/api/Admin/";

            a.Get(A + "GetAdminCompanyID", c =>
            {
                var acc = db.AccountOf(c.Q("username"));
                var u = db.L<Pub_User>().FirstOrDefault(x => acc != null && x.User_UserID == acc.UserID);
                return u == null ? Api.Fail("مدیر یافت نشد", 404) : new Bare(u.User_Company_Ref);
            });
            a.Get(A + "GetAllBranchStat", c => Counter(db, AccountRoutes.UserBranchIds(db, c.Q("username"), c.L("companyId")), c));
            a.Get(A + "GetBranchStat", c => Counter(db, AccountRoutes.UserBranchIds(db, c.Q("username"), 0).Where(b => b == c.L("branchId")).ToList(), c));
            a.Get(A + "GetRegisterStatisticsReport", c =>
            {
                var branches = AccountRoutes.UserBranchIds(db, c.Q("username"), c.L("companyId")).Where(b => Views.Any(c.L("branchId"), b)).ToList();
                DateTime from = Views.ParseDate(c.Q("fromDate")) ?? DateTime.Today.AddDays(-6), to = Views.ParseDate(c.Q("toDate")) ?? DateTime.Today;
                var result = new List<object>();
                for (var d = from.Date; d <= to.Date; d = d.AddDays(1))
                {
                    int count = Regs(db, branches).Count(r => r.Registration_RegDate.Date == d);
                    result.Add(Store.As("RegisterDateCount", new { PersianMonthDay = Views.FaMonthDay(d), RegCount = count }));
                }
                return result;
            });
            a.Get(A + "SelectAllAppAttendanceReport", c =>
            {
                DateTime? from = Views.ParseDate(c.Q("beginDate")), to = Views.ParseDate(c.Q("endDate"));
                var branches = db.L<Pub_Branch>().Where(b => b.Branch_Company_Ref == c.L("companyId") && Views.Any(c.L("branchId"), b.Branch_ID)).Select(b => b.Branch_ID).ToList();
                return db.L<App_Attendance>().Where(x => branches.Contains(x.Attendance_Branch_Ref) && Views.Any(c.L("customerId"), x.Attendance_Customer_Ref)
                        && (from == null || x.Attendance_Date.Date >= from) && (to == null || x.Attendance_Date.Date <= to))
                    .OrderBy(x => x.Attendance_Date).Select(x => CustomerRoutes.Check(db, x)).ToList();
            });
            a.Get(A + "SelectAllBranchCustomer", c =>
            {
                string k = c.Q("keyword").Trim();
                return db.L<Pub_CustomerBranchRel>().Where(r => r.CustomerBranchRel_Branch_Ref == c.L("branchId")).GroupBy(r => r.CustomerBranchRel_Customer_Ref)
                    .Select(g => (Rel: g.First(), Cu: db.Get<Pub_Customer>(g.Key)))
                    .Where(x => x.Cu != null && x.Cu.Customer_Company_Ref == c.L("companyId") && (k == "" || (x.Cu.Customer_FName + " " + x.Cu.Customer_LName + " " + x.Cu.Customer_NCode).Contains(k)))
                    .Select(x => Store.As("BranchCustomer", x.Cu, x.Rel)).ToList();
            });
        }

        static IEnumerable<Edu_Registration> Regs(Store db, List<long> branches) => db.L<Edu_Registration>().Where(r => !r.Registration_Canceled && branches.Contains(db.Get<Edu_Class>(r.Registration_Class_Ref)?.Class_Branch_Ref ?? 0));

        // Counts over the branches; registrations, contacts, advices, waiting lists and income within fromDate..toDate (yyyyMMddHHmmss, to its last second).
        static object Counter(Store db, List<long> branches, Ctx c)
        {
            DateTime from = Views.ParseDate(c.Q("fromDate")) ?? DateTime.Today, to = (Views.ParseDate(c.Q("toDate")) ?? DateTime.Now).AddSeconds(1);
            var rels = db.L<Pub_CustomerBranchRel>().Where(r => branches.Contains(r.CustomerBranchRel_Branch_Ref)).ToList();
            var regs = Regs(db, branches).ToList();
            var inRange = regs.Where(r => r.Registration_RegDate >= from && r.Registration_RegDate <= to).ToList();
            var news = inRange.Where(r => !db.L<Edu_Registration>().Any(o => o.Registration_Student_Ref == r.Registration_Student_Ref && o.Registration_RegDate < r.Registration_RegDate)).Select(r => (long?)r.Registration_ID).ToList();
            var pays = db.L<CashPaymentCredit>().Where(p => branches.Contains(p.Payment_Branch_Ref) && p.Payment_Kind == 1 && p.Payment_Date >= from && p.Payment_Date <= to).ToList();
            var contacts = db.L<Adv_Contact>().Where(x => branches.Contains(x.Contact_Branch_Ref)).ToList();
            return Store.As("CounterModel", new
            {
                BranchCount = branches.Distinct().Count(),
                TeacherCount = rels.Where(r => r.CustomerBranchRel_Kind == 2).Select(r => r.CustomerBranchRel_Customer_Ref).Distinct().Count(),
                StudentCount = rels.Where(r => r.CustomerBranchRel_Kind == 1).Select(r => r.CustomerBranchRel_Customer_Ref).Distinct().Count(),
                CourseCount = db.L<Edu_Class>().Where(x => branches.Contains(x.Class_Branch_Ref)).Select(x => x.Class_Course_Ref).Distinct().Count(),
                ContactCount = contacts.Count(x => x.Contact_Date >= from && x.Contact_Date <= to),
                AdviceCount = db.L<Adv_Follow>().Count(f => contacts.Any(x => x.Contact_ID == f.Follow_Contact_Ref) && f.Follow_Date >= from && f.Follow_Date <= to),
                NewRegCount = news.Count,
                ExtendRegCount = inRange.Count - news.Count,
                WaitingCount = db.L<WaitingList>().Count(w => branches.Contains(w.WaitingList_Branch_Ref) && !w.WaitingList_Canceled && w.WaitingList_RegDate >= from && w.WaitingList_RegDate <= to),
                Income = pays.Sum(p => p.Payment_IsReturn ? -p.Payment_Price : p.Payment_Price),
                NewRegIncome = pays.Where(p => news.Contains(p.Payment_Registration_Ref)).Sum(p => p.Payment_IsReturn ? -p.Payment_Price : p.Payment_Price)
            });
        }
    }
}
