/*
 * Row for a free exam with its capacity, date and time, result details, address, price, session
 * settings and registered count. Status and CanSelect run the same checks in the same order:
 * capacity reached, date already past, today's start time already reached, and sessions present.
 */
using System;
using System.Globalization;

namespace Solmedex.Model.Views
{
  public class FreeExams
  {
    public long FreeExam_ID { get; set; }
    public long FreeExam_Term_Ref { get; set; }
    public long FreeExam_Branch_Ref { get; set; }
    public long FreeExam_Department_Ref { get; set; }
    public long FreeExam_Exam_Ref { get; set; }
    public string FreeExam_Name { get; set; }
    public int FreeExam_Capacity { get; set; }
    public DateTime? FreeExam_Date { get; set; }
    public string FreeExam_Time { get; set; }
    public DateTime? FreeExam_ResultDate { get; set; }
    public string FreeExam_ResultTime { get; set; }
    public string FreeExam_Address { get; set; }
    public decimal FreeExam_Price { get; set; }
    public int FreeExam_SessionCount { get; set; }
    public int FreeExam_SessionDuration { get; set; }

    public string Exam_Name { get; set; }
    public string Term_Name { get; set; }

    public int RegisteredCount { get; set; }
    /// <summary>
    /// Each later check overwrites the message set by an earlier one, so the session check wins.
    /// For example, a full exam with two sessions shows the session message. A null date fails both
    /// date comparisons, so the date checks are skipped.
    /// </summary>
    public string Status
    {
      get
      {
        var stateMessage = "درحال ثبت نام";

        try
        {
          if (FreeExam_Capacity <= RegisteredCount)
            stateMessage = "ظرفیت تکمیل است";
          if (FreeExam_Date < DateTime.Now.Date)
            stateMessage = "برگزار شده است";
          if (FreeExam_Date == DateTime.Now.Date)
          {
            // ParseExact places the HH:mm time on today's date, so 09:30 read at 10:00 counts as
            // started. A time that fails to parse jumps to the empty catch, which keeps the
            // message set so far and skips the session check.
            DateTime time = DateTime.ParseExact(FreeExam_Time, "HH:mm", DateTimeFormatInfo.InvariantInfo);
            DateTime currentTime = DateTime.Now;

            if (time <= currentTime)
              stateMessage = "برگزار شده است";
          }
          if (FreeExam_SessionCount > 0)
            stateMessage = "دارای جلسه است";
        }
        catch { }

        return stateMessage;
      }
    }
    /// <summary>
    /// Starts as true, and any check that trips sets it to false. If parsing fails, the value
    /// reached before the failure is returned.
    /// </summary>
    public bool CanSelect
    {
      get
      {
        var canSelect = true;

        try
        {
          if (FreeExam_Capacity <= RegisteredCount)
            canSelect = false;
          if (FreeExam_Date < DateTime.Now.Date)
            canSelect = false;
          if (FreeExam_Date == DateTime.Now.Date)
          {
            DateTime time = DateTime.ParseExact(FreeExam_Time, "HH:mm", DateTimeFormatInfo.InvariantInfo);
            DateTime currentTime = DateTime.Now;

            if (time <= currentTime)
              canSelect = false;
          }
          if (FreeExam_SessionCount > 0)
            canSelect = false;
        }
        catch { }

        return canSelect;
      }
    }

  }
}
