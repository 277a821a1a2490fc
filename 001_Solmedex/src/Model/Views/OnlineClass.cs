/*
 * Flat view classes that each hold, in one object, columns from several related records. This lets
 * a caller bind or report on an order, class, payment due or premium payment alongside the names
 * of its customer, course, term or branch. Most classes are plain get/set property bags with no
 * logic. PersonelPayment and PersonelPaymentsDetails also add read-only computed properties that
 * turn a stored code into a label, a color name or a per-effect column. No class shares state with
 * another or calls into one, so there is no required order of calls. Value-type members that are
 * not Nullable read as their default (0, false, DateTime.MinValue) when never set.
 */
using System;

namespace Solmedex.Model.Views {
    /// <summary>
    /// One class row, with its course names and class type name carried next to the class's own
    /// fields. Nothing here checks that Capacity, SessionCount or Duration are positive, or that
    /// the dates are in order.
    /// </summary>
    public class OnlineClass {
        public int Class_Sex { get; set; }
        public int Class_Capacity { get; set; }
        public int Class_SessionCount { get; set; }
        public int Class_Duration { get; set; }
        public int Class_RollPrintCount { get; set; }
        public int Class_AllowedAbsentCount { get; set; }
        public decimal Class_Salary { get; set; }
        public decimal Class_SessionSalary { get; set; }
        public decimal Class_ForceSalary { get; set; }
        /// <summary>
        /// The begin, mid-term, end and exam dates are the only nullable members of this class. A
        /// reader must test HasValue before using them, because any of the four may be absent.
        /// </summary>
        public Nullable<System.DateTime> Class_BeginDate { get; set; }
        public Nullable<System.DateTime> Class_MidTermDate { get; set; }
        public Nullable<System.DateTime> Class_EndDate { get; set; }
        public Nullable<System.DateTime> Class_ExamDate { get; set; }
        public bool Class_Closed { get; set; }
        public bool Class_StudentShow { get; set; }
        public bool Class_GuestShow { get; set; }
        public long Class_ID { get; set; }
        public long Class_Term_Ref { get; set; }
        public long Class_Department_Ref { get; set; }
        public long Class_Course_Ref { get; set; }
        public long Class_ClassType_Ref { get; set; }
        public string Class_Property { get; set; }
        public string Class_Title { get; set; }
        public string Class_Description { get; set; }
        public string Class_EduDescription { get; set; }
        public bool Class_Suspend { get; set; }
        public bool Class_Out { get; set; }
        public string Course_Name { get; set; }
        public string Course_LName { get; set; }
        public string ClassType_Name { get; set; }
    }
    /// <summary>
    /// One order line, with the stuff name and code stored alongside it. isNew is a plain settable
    /// flag: this class never sets or reads it, so whatever fills the object decides its meaning.
    /// </summary>
    public class OrderDetails {
        public long OrderDtl_ID { get; set; }
        public long OrderDtl_Order_Ref { get; set; }
        public long OrderDtl_Stuff_Ref { get; set; }
        public int OrderDtl_Count { get; set; }
        public decimal OrderDtl_UnitPrice { get; set; }
        public decimal OrderDtl_Discount { get; set; }
        public string OrderDtl_Description { get; set; }
        /// <summary>
        /// AddedTax is an int, while the price fields are decimal. Using it in price arithmetic
        /// converts it implicitly to decimal, so the result comes out as decimal, not int.
        /// </summary>
        public int OrderDtl_AddedTax { get; set; }
        public int OrderDtl_RemainCount { get; set; }
        /// <summary>
        /// FinalPrice is a stored value, not a computed one. Nothing in this class keeps it
        /// consistent with Count, UnitPrice, Discount and AddedTax, so whatever fills the object
        /// must set it in step with them.
        /// </summary>
        public decimal OrderDtl_FinalPrice { get; set; }
        public string Stuff_Name { get; set; }
        public string Stuff_Code { get; set; }
        public bool isNew { get; set; }
    }
    /// <summary>
    /// Reporting row for one order line. It holds the same line amounts as OrderDetails, plus the
    /// order's date and number, the customer's names and the branch name. Unlike OrderDetails it
    /// has no RemainCount and no isNew.
    /// </summary>
    public class OrderDetailsReport {
        public int OrderDtl_Count { get; set; }
        public int OrderDtl_AddedTax { get; set; }
        public decimal OrderDtl_UnitPrice { get; set; }
        public decimal OrderDtl_Discount { get; set; }
        public decimal OrderDtl_FinalPrice { get; set; }
        /// <summary>
        /// Order_Date is a non-nullable DateTime, so a row filled without a date shows
        /// DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime Order_Date { get; set; }
        public long OrderDtl_ID { get; set; }
        public long OrderDtl_Order_Ref { get; set; }
        public long OrderDtl_Stuff_Ref { get; set; }
        public long Order_Number { get; set; }
        public string OrderDtl_Description { get; set; }
        public string Stuff_Code { get; set; }
        public string Stuff_Name { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
        public string Branch_Name { get; set; }
    }
    /// <summary>
    /// Order row for reports. It has the same order fields as Orders, plus Customer_Address and
    /// Customer_Phone, which Orders does not carry.
    /// </summary>
    public class OrderReport {
        /// <summary>
        /// The percentage discount is an int, held separately from the decimal Order_Discount. This
        /// class does not derive either one from the other, so both must be filled.
        /// </summary>
        public int Order_PercDiscount { get; set; }
        public decimal Order_Fare { get; set; }
        public decimal Order_Prepayment { get; set; }
        public decimal Order_Discount { get; set; }
        public decimal Order_DetailsDiscount { get; set; }
        public decimal Order_DetailsPrice { get; set; }
        public decimal Order_DetailsTax { get; set; }
        /// <summary>
        /// FinalPrice, Paid, Remain and Return are independent stored amounts. Nothing here
        /// enforces a relation such as Remain being FinalPrice minus Paid, so a report shows
        /// whatever values were loaded.
        /// </summary>
        public decimal Order_FinalPrice { get; set; }
        public decimal Order_Paid { get; set; }
        public decimal Order_Remain { get; set; }
        public decimal Order_Return { get; set; }
        public System.DateTime Order_Date { get; set; }
        public bool Order_Cancel { get; set; }
        public bool Order_Archive { get; set; }
        public bool Order_Ok { get; set; }
        public long Order_ID { get; set; }
        public long Order_Branch_Ref { get; set; }
        public long Order_Year_Ref { get; set; }
        public long Order_Customer_Ref { get; set; }
        /// <summary>
        /// Only the department, term, registration and waiting-list references are nullable.
        /// Branch, year, customer and user references are plain longs and read as 0 when unset, so
        /// 0 cannot be told apart from a missing value.
        /// </summary>
        public Nullable<long> Order_Department_Ref { get; set; }
        public Nullable<long> Order_Term_Ref { get; set; }
        public long Order_User_Ref { get; set; }
        public Nullable<long> Order_Registration_Ref { get; set; }
        public Nullable<long> Order_WaitingList_Ref { get; set; }
        public long Order_Number { get; set; }
        public string Order_Description { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
        public string Customer_Address { get; set; }
        public string Customer_Phone { get; set; }
        public string Term_Name { get; set; }
        public string Term_LName { get; set; }
        public string Department_Name { get; set; }
        public string Branch_Name { get; set; }
    }
    /// <summary>
    /// Order row with the customer's first and last names plus the term, department and branch
    /// names. Its money fields match OrderReport member for member, so values can be copied across
    /// by name with no conversion.
    /// </summary>
    public class Orders {
        public long Order_ID { get; set; }
        public long Order_Branch_Ref { get; set; }
        public long Order_Year_Ref { get; set; }
        public long Order_Customer_Ref { get; set; }
        public Nullable<long> Order_Department_Ref { get; set; }
        public Nullable<long> Order_Term_Ref { get; set; }
        public long Order_User_Ref { get; set; }
        public Nullable<long> Order_Registration_Ref { get; set; }
        public Nullable<long> Order_WaitingList_Ref { get; set; }
        public long Order_Number { get; set; }
        public System.DateTime Order_Date { get; set; }
        public string Order_Description { get; set; }
        public bool Order_Cancel { get; set; }
        public bool Order_Archive { get; set; }
        public decimal Order_Fare { get; set; }
        public decimal Order_Prepayment { get; set; }
        public decimal Order_Discount { get; set; }
        public int Order_PercDiscount { get; set; }
        public bool Order_Ok { get; set; }
        public decimal Order_FinalPrice { get; set; }
        public decimal Order_DetailsPrice { get; set; }
        public decimal Order_DetailsDiscount { get; set; }
        public decimal Order_DetailsTax { get; set; }
        public decimal Order_Remain { get; set; }
        public decimal Order_Paid { get; set; }
        public decimal Order_Return { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
        public string Term_Name { get; set; }
        public string Term_LName { get; set; }
        public string Department_Name { get; set; }
        public string Branch_Name { get; set; }
    }
    /// <summary>
    /// Row pairing a class with an organization. It carries the pair's calculation type and
    /// salaries, plus the class title, property, course name and the customer's national code and
    /// first name.
    /// </summary>
    public class OrganizationClass {
        public long OrganizationClassRel_ID { get; set; }
        public long OrganizationClassRel_Class_Ref { get; set; }
        public long OrganizationClassRel_Organization_Ref { get; set; }
        /// <summary>
        /// CalcType is a byte code that nothing in this class interprets. Any logic that chooses
        /// between Salary and SessionSalary based on it lives elsewhere.
        /// </summary>
        public byte OrganizationClassRel_CalcType { get; set; }
        public decimal OrganizationClassRel_Salary { get; set; }
        public decimal OrganizationClassRel_SessionSalary { get; set; }
        public string Class_Title { get; set; }
        public string Class_Property { get; set; }
        public string Course_Name { get; set; }
        public string Customer_NCode { get; set; }
        public string Customer_FName { get; set; }
    }
    /// <summary>
    /// One combined row made of three groups of fields: the OrgLevel_ fields, the OrgJob_ fields
    /// and the OrgChart_ fields. Each group keeps its own ID, so one object describes a job
    /// together with its level and chart entry.
    /// </summary>
    public class OrgChartJobLevel {
        public long OrgLevel_ID { get; set; }
        public long OrgLevel_Company_Ref { get; set; }
        public string OrgLevel_Name { get; set; }
        public byte OrgLevel_Type { get; set; }
        public long OrgJob_ID { get; set; }
        public long OrgJob_OrgChart_Ref { get; set; }
        public long OrgJob_OrgLevel_Ref { get; set; }
        public string OrgJob_Name { get; set; }
        public int OrgJob_Code { get; set; }
        public long OrgChart_ID { get; set; }
        public long OrgChart_Company_Ref { get; set; }
        /// <summary>
        /// The chart parent reference is the only nullable reference in this row, so a chart entry
        /// can be loaded with no parent value. The level and job references are plain longs.
        /// </summary>
        public Nullable<long> OrgChart_Parent_Ref { get; set; }
        public string OrgChart_Name { get; set; }
    }
    /// <summary>
    /// Wide row for a payment due. It joins the due's own fields with the registration's amounts
    /// and status, the class, course, term and branch details, the student's identity and contact
    /// fields, and the teacher's identity.
    /// </summary>
    public class PaymentDue {
        public long PaymentDue_ID { get; set; }
        public long PaymentDue_Term_Ref { get; set; }
        public Nullable<long> PaymentDue_Registration_Ref { get; set; }
        public long PaymentDue_Customer_Ref { get; set; }
        public System.DateTime PaymentDue_Date { get; set; }
        public decimal PaymentDue_Amount { get; set; }
        /// <summary>
        /// PaymentDate and LastPaymentDate are nullable, while PaymentDue_Date is not. Code that
        /// compares or formats the two nullable dates must handle null first.
        /// </summary>
        public Nullable<System.DateTime> PaymentDue_PaymentDate { get; set; }
        public int PaymentDue_Deferment { get; set; }
        public decimal PaymentDue_Penalty { get; set; }
        public Nullable<System.DateTime> PaymentDue_LastPaymentDate { get; set; }

        public long Registration_ID { get; set; }
        public long Registration_Class_Ref { get; set; }
        public long Registration_Student_Ref { get; set; }
        public System.DateTime Registration_RegDate { get; set; }
        public decimal Registration_Salary { get; set; }
        public decimal Registration_SessionSalary { get; set; }
        public int Registration_SessionCount { get; set; }
        public bool Registration_Canceled { get; set; }
        public Nullable<System.DateTime> Registration_CancelDate { get; set; }
        public string Registration_CancelDesc { get; set; }
        public decimal Registration_CancelWage { get; set; }
        public string Registration_Description { get; set; }
        public int Registration_Tax { get; set; }
        public int Registration_ForceTax { get; set; }
        public Nullable<long> Registration_User_Ref { get; set; }
        public Nullable<long> Registration_Exam_Ref { get; set; }
        public Nullable<long> Registration_ExamScore_Ref { get; set; }
        /// <summary>
        /// Score and Unit are float, while every money field in this row is decimal. Mixing them in
        /// one expression needs an explicit cast, because C# has no implicit conversion between
        /// float and decimal.
        /// </summary>
        public float Registration_Score { get; set; }
        public bool Registration_Suspended { get; set; }
        public bool Registration_IsCompany { get; set; }
        public decimal Registration_OrgSalary { get; set; }
        public float Registration_Unit { get; set; }
        /// <summary>
        /// FinalSalary, Paid and Remain are stored registration amounts, and this class does not
        /// compute them from Salary, OrgSalary, Tax or CancelWage. Compare with PaymentDuePrices,
        /// which carries its own separate Paid and Remain.
        /// </summary>
        public decimal Registration_FinalSalary { get; set; }
        public decimal Registration_Paid { get; set; }
        public decimal Registration_Remain { get; set; }

        public string Class_Title { get; set; }
        public string Class_Property { get; set; }
        public Nullable<System.DateTime> Class_BeginDate { get; set; }
        public Nullable<System.DateTime> Class_MidTermDate { get; set; }
        public Nullable<System.DateTime> Class_EndDate { get; set; }
        public Nullable<System.DateTime> Class_ExamDate { get; set; }
        public int Class_Capacity { get; set; }
        public int Class_SessionCount { get; set; }
        public int Class_Duration { get; set; }
        public decimal Class_Salary { get; set; }
        public decimal Class_SessionSalary { get; set; }
        public string Class_Description { get; set; }
        public int Class_Sex { get; set; }
        public long Class_Term_Ref { get; set; }
        public long Class_Course_Ref { get; set; }
        public long Class_ClassType_Ref { get; set; }
        public long CourseGroup_ID { get; set; }
        public string Course_Name { get; set; }
        public string Course_LName { get; set; }
        public string Term_Name { get; set; }
        public string Term_LName { get; set; }
        public string Branch_Name { get; set; }
        public string Branch_LName { get; set; }
        public string Student_NCode { get; set; }
        public string Student_FName { get; set; }
        public string Student_LName { get; set; }
        public string Student_Picture { get; set; }
        public string Student_Code { get; set; }
        public string Student_Phone { get; set; }
        public string Student_Mobile { get; set; }
        public System.Guid Student_UserID { get; set; }
        public long Class_Branch_Ref { get; set; }
        public long Class_Department_Ref { get; set; }
        public string ClassType_Name { get; set; }
        public string CourseGroup_Name { get; set; }

        /// <summary>
        /// Teacher fields sit at the end of the row. Teacher_ID is a plain long, so a row with no
        /// teacher filled in reads as 0.
        /// </summary>
        public long Teacher_ID { get; set; }
        public string Teacher_NCode { get; set; }
        public string Teacher_FName { get; set; }
        public string Teacher_LName { get; set; }
    }
    /// <summary>
    /// Compact money summary for one registration: paid, remaining, penalty and next due date.
    /// NextDueDate is not nullable, so a registration with nothing left due still has to carry some
    /// date, and an unset one is DateTime.MinValue.
    /// </summary>
    public class PaymentDuePrices {
        public long Registration_ID { get; set; }
        public decimal Paid { get; set; }
        public decimal Remain { get; set; }
        public decimal Penalty { get; set; }
        public System.DateTime NextDueDate { get; set; }
    }
    /// <summary>
    /// One personnel payment over the FromDate to ToDate span, with its totals and the person's
    /// identity fields. Three computed properties (ConfirmText, CanConfirm, ConfirmColor) all read
    /// the single PersonelPayments_TeacherConfirmed code and never write it.
    /// </summary>
    public class PersonelPayment {
        public long PersonelPayments_ID { get; set; }
        public long PersonelPayments_Customer_Ref { get; set; }
        public System.DateTime PersonelPayments_FromDate { get; set; }
        public System.DateTime PersonelPayments_ToDate { get; set; }
        public long PersonelPayments_Statement_Ref { get; set; }
        public Nullable<long> PersonelPayments_Assessment_Ref { get; set; }
        public decimal PersonelPayments_AssessmentPrice { get; set; }
        public decimal PersonelPayments_AssurePrice { get; set; }
        public decimal PersonelPayments_AssurePriceEmployer { get; set; }
        public decimal PersonelPayments_Assess_AllPrice { get; set; }
        public decimal PersonelPayments_Assure_AllPrice { get; set; }
        public decimal PersonelPayments_SumPremium { get; set; }
        public decimal PersonelPayments_SumDeficit { get; set; }
        /// <summary>
        /// Each of the IsSanavat/SanavatPay and IsHandsel/HandselPay pairs is a flag with a
        /// separate amount. Nothing here zeroes the amount when its flag is false, so totals should
        /// check the flag if that matters.
        /// </summary>
        public bool PersonelPayments_IsSanavat { get; set; }
        public decimal PersonelPayments_SanavatPay { get; set; }
        public bool PersonelPayments_IsHandsel { get; set; }
        public decimal PersonelPayments_HandselPay { get; set; }
        public decimal PersonelPayments_RoundPlus { get; set; }
        public decimal PersonelPayments_RoundSub { get; set; }
        /// <summary>
        /// Hour and Minute are separate ints and are not normalized here. A value such as 0 hours
        /// 90 minutes stays as it is rather than becoming 1 hour 30 minutes.
        /// </summary>
        public int PersonelPayments_Hour { get; set; }
        public int PersonelPayments_Minute { get; set; }
        /// <summary>
        /// Confirmation code used by the three computed properties below: 0, 1 and 2 each have a
        /// case. Any other byte value is handled like 0 by ConfirmText and ConfirmColor, and like
        /// every non-1 value by CanConfirm.
        /// </summary>
        public byte PersonelPayments_TeacherConfirmed { get; set; }
        public string PersonelPayments_Description { get; set; }
        public long Customer_ID { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
        public string Customer_NCode { get; set; }
        public string CustomerBranchRel_Code { get; set; }
        public string Customer_Picture { get; set; }
        /// <summary>
        /// PricePaying, Payable, Remained and Document_Number carry no table prefix and are plain
        /// stored values. No property in this class computes them.
        /// </summary>
        public decimal PricePaying { get; set; }
        public bool PersonelPayments_IsAssure { get; set; }
        public decimal PersonelPayments_RemindDebit { get; set; }
        public decimal PersonelPayments_RemindCredit { get; set; }
        public decimal Payable { get; set; }
        public decimal Remained { get; set; }
        public int Document_Number { get; set; }
        public string ConfirmText {
            get {
                switch (PersonelPayments_TeacherConfirmed) {
                    case 0:
                        return "نامعلوم";
                    case 1:
                        return "قبول دارم";
                    case 2:
                        return "قبول ندارم";
                    default:
                        return "نامعلوم";
                }
            }
        }
        /// <summary>
        /// True for every code except 1. For example, code 2 (not accepted) returns true, so a
        /// rejected payment can be confirmed again, while an accepted one (1) cannot.
        /// </summary>
        public bool CanConfirm {
            get {
                return PersonelPayments_TeacherConfirmed != 1;
            }
        }
        /// <summary>
        /// Returns a color name as a string, not a color object, so the consumer must resolve it.
        /// The variable starts as "Blue" and the default branch leaves it unchanged, so 0 and
        /// unknown codes both give Blue, 1 gives Green and 2 gives Red.
        /// </summary>
        public string ConfirmColor {
            get {
                string c = "Blue";
                switch (PersonelPayments_TeacherConfirmed) {
                    case 0:
                        c = "Blue";
                        break;
                    case 1:
                        c = "Green";
                        break;
                    case 2:
                        c = "Red";
                        break;
                    default:
                        break;
                }
                return c;
            }
        }
    }
    /// <summary>
    /// One line of a personnel payment. PremiumType_Effect selects which of three computed columns
    /// shows the line's amount, so a grid or report can lay the effects out side by side.
    /// </summary>
    public class PersonelPaymentsDetails {
        public long PersonelPaymentsDtl_ID { get; set; }
        public long PersonelPaymentsDtl_PersonelPayments_Ref { get; set; }
        public long PersonelPaymentsDtl_PremiumType_Ref { get; set; }
        public int PersonelPaymentsDtl_Day { get; set; }
        public int PersonelPaymentsDtl_Hour { get; set; }
        public int PersonelPaymentsDtl_Minute { get; set; }
        public decimal PersonelPaymentsDtl_Price { get; set; }
        public bool PersonelPaymentsDtl_Kind { get; set; }
        public string PersonelPaymentsDtl_Value { get; set; }
        public string PremiumType_Name { get; set; }
        /// <summary>
        /// Effect code read by the three properties below. Values 0, 1 and 2 each have their own
        /// handling, and any other value falls to the defaults.
        /// </summary>
        public Int32 PremiumType_Effect { get; set; }
        /// <summary>
        /// For effects 0 and 1 it formats Price with "N0", meaning group separators, no decimal
        /// places and rounding under the current culture. For example, 1234567.6 becomes
        /// "1,234,568" under an English culture. Effect 2 returns the raw Value string, and any
        /// other effect returns the literal "0" without formatting.
        /// </summary>
        public string PersonelPaymentsDtl_Price_Effect_0 {
            get {
                switch (PremiumType_Effect) {
                    case 0:
                        return PersonelPaymentsDtl_Price.ToString("N0");
                    case 1:
                        return PersonelPaymentsDtl_Price.ToString("N0");
                    case 2:
                        return PersonelPaymentsDtl_Value;
                    default:
                        return "0";
                }
            }
        }
        /// <summary>
        /// Gives the price only for effect-1 lines and zero otherwise, so summing this column
        /// totals just those lines. For example, lines (effect 1, 500) and (effect 0, 300) sum to
        /// 500.
        /// </summary>
        public decimal PersonelPaymentsDtl_Price_Effect_1 {
            get {
                return PremiumType_Effect == 1 ? PersonelPaymentsDtl_Price : Decimal.Zero;
            }
        }
        /// <summary>
        /// Gives the Value text only for effect-2 lines and an empty string otherwise, so
        /// non-effect-2 rows show a blank cell rather than "0".
        /// </summary>
        public string PersonelPaymentsDtl_Price_Effect_2 {
            get {
                return PremiumType_Effect == 2 ? PersonelPaymentsDtl_Value : "";
            }
        }
    }
    /// <summary>
    /// One premium detail line for a person, carrying the person's first and last names and their
    /// L-prefixed counterparts. BeginTime and EndTime are strings that this class does not parse,
    /// and isNew is a settable flag this class never reads.
    /// </summary>
    public class PersonelPremiumDetails {
        public long PersonelPremiumDtl_ID { get; set; }
        public long PersonelPremiumDtl_PersonelPremium_Ref { get; set; }
        public long PersonelPremiumDtl_Customer_Ref { get; set; }
        public Nullable<System.DateTime> PersonelPremiumDtl_FromDate { get; set; }
        public Nullable<System.DateTime> PersonelPremiumDtl_ToDate { get; set; }
        public string PersonelPremiumDtl_BeginTime { get; set; }
        public string PersonelPremiumDtl_EndTime { get; set; }
        public int PersonelPremiumDtl_Day { get; set; }
        public int PersonelPremiumDtl_Hour { get; set; }
        public int PersonelPremiumDtl_Minute { get; set; }
        public decimal PersonelPremiumDtl_Price { get; set; }
        public string PersonelPremium_Name { get; set; }
        public string PremiumType_Name { get; set; }
        /// <summary>
        /// PremiumType_Operation is a long here but an int in PersonelPremiumPayment and
        /// PersonelPremiums. Copying a value from this class into those needs an explicit cast,
        /// which could overflow in an unchecked context.
        /// </summary>
        public long PremiumType_Operation { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
        public string Customer_LFName { get; set; }
        public string Customer_LLName { get; set; }

        public bool isNew { get; set; }
    }
    /// <summary>
    /// Very wide row that joins a premium detail line with a payment, a cash record and a credit
    /// record. Most Cash_ and Credit_ members are nullable, so the row can be filled when those
    /// parts carry no values. The premium detail and Payment_ core members (IDs, kind, price, date,
    /// flags) are plain value types and default to 0 or false instead.
    /// </summary>
    public class PersonelPremiumPayment {
        public Nullable<byte> Cash_Kind { get; set; }
        public Nullable<byte> Cash_Type { get; set; }
        public byte Payment_Kind { get; set; }
        public Nullable<byte> PaymentType_Type { get; set; }

        public int PersonelPremiumDtl_Day { get; set; }
        public int PersonelPremiumDtl_Hour { get; set; }
        public int PersonelPremiumDtl_Minute { get; set; }
        public int PremiumType_Operation { get; set; }

        /// <summary>
        /// Cash_Wage is a nullable int, while Cash_Price and Credit_Price are nullable decimals.
        /// Adding them together needs the null cases handled, or the lifted result will itself be
        /// null.
        /// </summary>
        public Nullable<int> Cash_Wage { get; set; }

        public Nullable<long> Cash_Coll { get; set; }
        /// <summary>
        /// Cash_PayTo_Coll, Cash_PayTo_Moin and Cash_PayTo_Joz1 through Cash_PayTo_Joz5 form one
        /// nullable set. Cash_Coll, Cash_Moin and Cash_Joz1 through Cash_Joz5 below form a parallel
        /// set. This class keeps the two sets independent.
        /// </summary>
        public Nullable<long> Cash_PayTo_Joz5 { get; set; }
        public Nullable<long> Cash_PayTo_Coll { get; set; }
        public Nullable<long> Cash_PayTo_Moin { get; set; }
        public Nullable<long> Cash_PayTo_Joz1 { get; set; }
        public Nullable<long> Cash_PayTo_Joz2 { get; set; }
        public Nullable<long> Cash_PayTo_Joz3 { get; set; }
        public Nullable<long> Cash_PayTo_Joz4 { get; set; }
        public Nullable<long> Cash_Moin { get; set; }
        public Nullable<long> Cash_Joz1 { get; set; }
        public Nullable<long> Cash_Joz2 { get; set; }
        public Nullable<long> Cash_Joz3 { get; set; }
        public Nullable<long> Cash_Joz4 { get; set; }
        public Nullable<long> Cash_Joz5 { get; set; }

        public string Cash_ChequeNumber { get; set; }
        public string Cash_RefferenceNumber { get; set; }

        public decimal PersonelPremiumDtl_Price { get; set; }
        public Nullable<decimal> Cash_Price { get; set; }
        public decimal Payment_Price { get; set; }
        public Nullable<decimal> Credit_Price { get; set; }

        public Nullable<System.DateTime> PersonelPremiumDtl_FromDate { get; set; }
        public Nullable<System.DateTime> PersonelPremiumDtl_ToDate { get; set; }
        public Nullable<System.DateTime> Cash_RegDate { get; set; }
        public Nullable<System.DateTime> Cash_Date { get; set; }
        public Nullable<System.DateTime> Cash_ChequeDate { get; set; }
        /// <summary>
        /// Payment_Date is not nullable, unlike the cash, cheque and credit dates around it. A row
        /// always shows some payment date, and an unset one shows DateTime.MinValue.
        /// </summary>
        public System.DateTime Payment_Date { get; set; }
        public Nullable<System.DateTime> Credit_Date { get; set; }

        public Nullable<bool> Cash_Cancel { get; set; }
        public Nullable<bool> Cash_Archive { get; set; }
        public bool Payment_IsReturn { get; set; }
        public bool Payment_IsDue { get; set; }
        public long PersonelPremiumDtl_ID { get; set; }
        public long PersonelPremiumDtl_PersonelPremium_Ref { get; set; }
        public long PersonelPremiumDtl_Customer_Ref { get; set; }
        public long Credit_Number { get; set; }

        public Nullable<long> Cash_ID { get; set; }
        public Nullable<long> Cash_Branch_Ref { get; set; }
        public Nullable<long> Cash_Year_Ref { get; set; }

        public Nullable<long> Credit_Year_Ref { get; set; }
        public Nullable<long> Credit_Department_Ref { get; set; }
        public Nullable<long> Credit_Term_Ref { get; set; }
        public Nullable<long> Credit_User_Ref { get; set; }
        public Nullable<long> Credit_Customer_Ref { get; set; }
        public Nullable<long> Credit_ChargePlace_Ref { get; set; }
        public Nullable<long> Credit_Cash_Ref { get; set; }
        public Nullable<long> Credit_Credit_Ref { get; set; }
        public string Credit_Description { get; set; }

        /// <summary>
        /// Payment_ references to the exam registration, payment due, premium detail and credit are
        /// all nullable. Several may be null in one row, and nothing here requires that exactly one
        /// be set.
        /// </summary>
        public Nullable<long> Payment_ExamRegistration_Ref { get; set; }
        public Nullable<long> Payment_PaymentDue_Ref { get; set; }
        public Nullable<long> Payment_PersonelPremiumDtl_Ref { get; set; }
        public Nullable<long> Payment_Credit_Ref { get; set; }

        public Nullable<long> Credit_ID { get; set; }
        public Nullable<long> Credit_Branch_Ref { get; set; }

        /// <summary>
        /// The remaining Payment_ references (cash, registration, waiting list, certificate
        /// request, document, personnel payment) are nullable in the same way. This class applies
        /// no rule about which of them must be filled.
        /// </summary>
        public Nullable<long> Payment_Cash_Ref { get; set; }
        public Nullable<long> Payment_Registration_Ref { get; set; }
        public Nullable<long> Payment_WaitingList_Ref { get; set; }
        public Nullable<long> Payment_CertificateRequest_Ref { get; set; }
        public Nullable<long> Payment_Document_Ref { get; set; }
        public Nullable<long> Payment_PersonelPayment_Ref { get; set; }

        public Nullable<long> Cash_Cash_Ref { get; set; }
        public Nullable<long> Cash_OnlinePayment_Ref { get; set; }
        public Nullable<long> Cash_Number { get; set; }


        public long Payment_ID { get; set; }
        public long Payment_Branch_Ref { get; set; }
        public long Payment_Customer_Ref { get; set; }

        public Nullable<long> Cash_Department_Ref { get; set; }
        public Nullable<long> Cash_Term_Ref { get; set; }
        public Nullable<long> Cash_User_Ref { get; set; }
        public Nullable<long> Cash_Customer_Ref { get; set; }
        public Nullable<long> Cash_Account_Ref { get; set; }
        public Nullable<long> Cash_PaymentType_Ref { get; set; }
        public Nullable<long> Cash_ChargePlace_Ref { get; set; }
        public Nullable<long> CashDtl_WorkBook_Ref { get; set; }

        public string PersonelPremiumDtl_BeginTime { get; set; }
        public string PersonelPremiumDtl_EndTime { get; set; }
        public string PersonelPremium_Name { get; set; }
        public string PremiumType_Name { get; set; }
        public string Cash_DocNumber { get; set; }
        public string Cash_BankName { get; set; }
        public string Cash_BranchName { get; set; }
        public string Cash_PayTo { get; set; }
        public string ChargePlace_Name { get; set; }
        public string Department_Name { get; set; }
        public string Term_Name { get; set; }
        public string User_Fname { get; set; }
        public string User_LName { get; set; }
        public string Customer_LLName { get; set; }
        public string Customer_NCode { get; set; }
        public string Customer_Picture { get; set; }
        public string CustomerBranchRel_Code { get; set; }
        public string PaymentType_Name { get; set; }
        public string Account_Name { get; set; }
        public string Cash_For { get; set; }
        public string Cash_Description { get; set; }
        public string Cash_Barat { get; set; }
        public string Cash_Picture { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
        public string Customer_LFName { get; set; }

        /// <summary>
        /// Nullable relation IDs for the user-account and user-department links. They are carried
        /// only for reading: no member in this class uses them.
        /// </summary>
        public Nullable<long> UserAccountRel_ID { get; set; }
        public Nullable<long> UserDepartmentRel_ID { get; set; }
    }
    /// <summary>
    /// Premium header row with its premium-type settings copied in. PremiumType_Effect has the same
    /// name as the field PersonelPaymentsDetails switches on, where 0, 1 and 2 pick the display
    /// column.
    /// </summary>
    public class PersonelPremiums {
        public long PersonelPremium_ID { get; set; }
        public long PersonelPremium_Branch_Ref { get; set; }
        public long PersonelPremium_PremiumType_Ref { get; set; }
        public string PersonelPremium_Name { get; set; }
        public System.DateTime PersonelPremium_Date { get; set; }
        /// <summary>
        /// PersonelPremium_Type is a byte code that nothing in this class interprets. It is
        /// separate from PremiumType_TypeCode and PremiumType_Kind, which are ints.
        /// </summary>
        public byte PersonelPremium_Type { get; set; }

        public string PremiumType_Name { get; set; }
        public int PremiumType_TypeCode { get; set; }
        public int PremiumType_Kind { get; set; }
        public int PremiumType_Effect { get; set; }
        public int PremiumType_Operation { get; set; }
        public bool PremiumType_IsPay { get; set; }
    }
}
