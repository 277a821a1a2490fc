// Stand-in for the institute's server: /api/Base (company, lookups, courses, classes, settings; no token needed).
using System.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;

namespace SolmedexApi
{
    public static class BaseRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;
            const string B = "/api/Base/";

            a.Get(B + "SelectDefaultCompany", c =>
            {
                var co = db.L<Pub_Company>().First();
                var branches = db.L<Pub_Branch>().Where(b => b.Branch_Company_Ref == co.Company_ID).Select(b => Views.Branch(db, b)).ToList();
                return Store.As<Pub_Company>(new { BranchCount = (long)branches.Count, StudentCount = branches.Sum(b => b.StudentCount), TeacherCount = branches.Sum(b => b.TeacherCount), CourseCount = branches.Sum(b => b.CourseCount) }, co);
            }, true);
            a.Get(B + "SelectBranch", c => Views.Of(db.Get<Pub_Branch>(c.L("branchId")), b => Views.Branch(db, b)), true);

            a.Get(B + "SelectAllPhoneType", c => db.L<Pub_PhoneType>(), true);
            a.Get(B + "SelectAllAttachmentType", c => db.L<Pub_AttachmentType>().Where(x => x.AttachmentType_Company_Ref == c.L("companyId") && (c.Q("For") == "student" ? x.AttachmentType_ForStudent : x.AttachmentType_ForPersonnel)), true);
            a.Get(B + "SelectAllCountry", c => db.L<Pub_Country>(), true);
            a.Get(B + "SelectAllProvince", c => db.L<Pub_Province>().Select(p => Store.As<Pub_Province>(new { BranchCount = db.L<Pub_Branch>().Count(b => b.Branch_Province_Ref == p.Province_ID) }, p)), true);
            a.Get(B + "SelectAllCity", c => db.L<Pub_City>().Where(x => x.City_Province_Ref == c.L("provId")), true);
            a.Get(B + "SelectAllDiploma", c => db.L<Pub_Diploma>().Where(x => x.Diploma_Company_Ref == c.L("companyId")), true);
            a.Get(B + "SelectAllEducation", c => db.L<Pub_Education>().Where(x => x.Education_Company_Ref == c.L("companyId")), true);
            a.Get(B + "SelectAllJob", c => db.L<Pub_Job>().Where(x => x.Job_Company_Ref == c.L("companyId")), true);
            a.Get(B + "SelectAllReligion", c => db.L<Pub_Religion>().Where(x => x.Religion_Company_Ref == c.L("companyId")), true);
            a.Get(B + "GetCompanyMoneyUnit", c => new Bare(db.Get<Pub_Company>(c.L("companyId"))?.Company_MoneyUnit ?? 0), true);
            a.Get(B + "GetVersion", c => new Bare(db.Config["Version"]), true);

            a.Get(B + "SelectAllDepartment", c => db.L<Pub_Department>().Where(d => d.Department_Company_Ref == c.L("companyId")), true);
            a.Get(B + "SelectAllCourseGroup", c => db.L<Edu_CourseGroup>().Where(g => g.CourseGroup_Department_Ref == c.L("departmentId")).Select(g => Store.As("Edu_CourseGroup", g)), true);
            a.Get(B + "SelectAllCourse", c => db.L<Edu_Course>().Where(x => x.Course_CourseGroup_Ref == c.L("groupId") && x.Course_Waiting).Select(x => Store.As("Edu_Course", x)), true);

            a.Get(B + "SelectWaitSetting", c => db.L<Por_WaitSetting>().FirstOrDefault(x => x.WaitSetting_Branch_Ref == c.L("branchId")), true);
            a.Get(B + "SelectRegSetting", c => db.L<Por_RegSetting>().FirstOrDefault(x => x.RegSetting_Branch_Ref == c.L("branchId")), true);
            a.Get(B + "SelectExamSetting", c => db.L<Por_FreeExamSetting>().FirstOrDefault(x => x.FreeExamSetting_Branch_Ref == c.L("branchId")), true);
            a.Get(B + "SelectAllWaitingTerm", c => db.L<Por_WaitingTerm>().Where(x => x.WaitingTerm_Branch_Ref == c.L("branchId")).Select(x => Store.As<Por_WaitingTerm>(x, db.Get<Edu_Term>(x.WaitingTerm_Term_Ref))), true);
            a.Get(B + "SelectAllRegTerm", c => db.L<Por_RegistrationTerm>().Where(x => x.RegistrationTerm_Branch_Ref == c.L("branchId")).Select(x => Store.As<Por_RegistrationTerm>(x, db.Get<Edu_Term>(x.RegistrationTerm_Term_Ref))), true);
            a.Get(B + "SelectAllExamTerm", c => db.L<Por_FreeExamTerm>().Where(x => x.FreeExamTerm_Branch_Ref == c.L("branchId")).Select(x => Store.As<Por_FreeExamTerm>(x, db.Get<Edu_Term>(x.FreeExamTerm_Term_Ref))), true);

            a.Get(B + "SelectAllClasses", c => db.L<Edu_Class>()
                .Where(x => x.Class_Branch_Ref == c.L("branchId") && x.Class_StudentShow && Views.Status(x) != 2
                    && Views.Any(c.L("departmentId"), x.Class_Department_Ref) && Views.Any(c.L("termId"), x.Class_Term_Ref) && Views.Any(c.L("courseId"), x.Class_Course_Ref)
                    && Views.Any(c.L("courseGroupId"), db.Get<Edu_Course>(x.Class_Course_Ref)?.Course_CourseGroup_Ref ?? 0))
                .Select(x => Views.Class(db, x)), true);
            a.Get(B + "SelectClass", c => Views.Of(db.Get<Edu_Class>(c.L("classId")), x => Views.Class(db, x)), true);
            a.Get(B + "SelectClassTime", c => Views.ClassTimes(db, c.L("classId")), true);
            a.Get(B + "SelectAllClassStuff", c => db.L<Edu_ClassStuffRel>().Where(s => s.ClassStuffRel_Class_Ref == c.L("classId")).Select(s => Store.As("Edu_ClassStuffRel", new { StuffCount = 1 }, s)), true);

            a.Get(B + "SelectAllGateway", c => db.L<Csh_Gateway>().Where(g => g.Gateway_Branch_Ref == c.L("branchId")).Select(g => Store.As("Csh_Gateway", g)), true);

            a.Get(B + "SelectAllFreeExams", c => db.L<FreeExams>().Where(e => e.FreeExam_Branch_Ref == c.L("branchId") && Views.Any(c.L("termId"), e.FreeExam_Term_Ref)).Select(e => Views.FreeExam(db, e)), true);
            a.Get(B + "SelectAllFreeExamSession", c => db.L<Edu_FreeExamSession>().Where(s => s.FreeExamSession_FreeExam_Ref == c.L("Id")).OrderBy(s => s.FreeExamSession_Date)
                .Select(s => Store.As("Edu_FreeExamSession", new { RegisteredCount = Views.ExamRegCount(db, s.FreeExamSession_FreeExam_Ref, s.FreeExamSession_ID) }, s)).ToList(), true);
        }
    }
}
