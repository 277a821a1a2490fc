/*
 * Holds an attendance row with customer and branch name columns and derives display values from
 * it. Attendance_Kind picks the label, colors and icon. The date gives a short time string, and a
 * count of seconds gives hh:mm:ss text.
 */
using System;
using Solmedex.Helpers;

namespace Solmedex.Model.Tables
{
public class App_Attendance
{
	public long Attendance_ID { get; set; }
	public long Attendance_Branch_Ref { get; set; }
	public long Attendance_Customer_Ref { get; set; }
	public DateTime Attendance_Date { get; set; }
	public byte Attendance_Kind { get; set; }
	public int Attendance_Duration { get; set; }
	public string Attendance_DurationText { get; set; }

	public string Customer_FName { get; set; }
	public string Customer_LName { get; set; }
	public string Customer_NCode { get; set; }

	public string Branch_Name { get; set; }
	public string Branch_LName { get; set; }

	public string Customer_FullName => Customer_FName + " " + Customer_LName;
	/// <summary>
	/// Kind 0 takes the first value in each of these four properties, and any other byte value
	/// takes the second.
	/// </summary>
	public string Attendance_KindName => Attendance_Kind == 0 ? "ورود" : "خروج";
	public string Attendance_Color => Attendance_Kind == 0 ? "Green" : "Red";
	public string Attendance_BgColor => Attendance_Kind == 0 ? "#a7ffeb" : "#ffcdd2";
	public string Attendance_Icon => Attendance_Kind == 0 ? FontAwesomeIcon.ArrowRight : FontAwesomeIcon.ArrowLeft;
	/// <summary>
	/// The format follows the current culture's short time pattern.
	/// </summary>
	public string Attendance_Time => this.Attendance_Date.ToShortTimeString();
	/// <summary>
	/// Attendance_Duration is in seconds: 3725 gives 3725/3600 = 01, 125/60 = 02 and 3725%60 = 05,
	/// so 01:02:05. Hours above 99 print with more digits, so 360000 gives 100:00:00.
	/// </summary>
	public string Duration => (Attendance_Duration / 3600).ToString("00") + ":" + (Attendance_Duration % 3600 / 60).ToString("00") + ":" + (Attendance_Duration % 60).ToString("00");
}
}
