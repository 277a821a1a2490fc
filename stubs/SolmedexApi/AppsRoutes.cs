// Stand-in for the institute's server: the web side (uploads, /Files, the bank gateway page that never pays, the help page).
using System;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Solmedex.Model.Tables;

namespace SolmedexApi
{
    public static class AppsRoutes
    {
        public static void Map(Api a)
        {
            var db = a.Db;

            a.Post("/Apps/Upload", c =>
            {
                var file = c.Form?.Files["file"];
                if (file == null || file.Length == 0)
                {
                    return Api.Fail("فایلی ارسال نشد");
                }
                string name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName.Trim('"')).ToLowerInvariant();
                using (var f = File.Create(Path.Combine(db.FilesDir, name)))
                {
                    file.CopyTo(f);
                }
                return new Bare(name);
            });

            a.Get("/Files/{name}", c =>
            {
                string path = Path.Combine(db.FilesDir, Path.GetFileName(c.H.Request.RouteValues["name"]?.ToString() ?? ""));
                if (!File.Exists(path))
                {
                    return Results.NotFound();
                }
                new FileExtensionContentTypeProvider().TryGetContentType(path, out var type);
                return Results.Bytes(File.ReadAllBytes(path), type ?? "application/octet-stream");
            }, true);

            // The bank gateway: shows the order; this stand-in has no bank, so it never marks an order paid.
            a.Get("/Apps/Payment", c =>
            {
                var pay = db.L<Csh_OnlinePayment>().FirstOrDefault(x => x.OnlinePayment_OrderID == c.L("OrderID"));
                if (pay == null)
                {
                    return Page("سفارش یافت نشد", "<p>سفارشی با شماره " + WebUtility.HtmlEncode(c.Q("OrderID")) + " وجود ندارد.</p>", 404);
                }
                var cu = db.Get<Pub_Customer>(pay.OnlinePayment_Customer_Ref);
                string body = "<p>سفارش: " + pay.OnlinePayment_OrderID + "</p><p>پرداخت کننده: " + WebUtility.HtmlEncode(cu?.Customer_FName + " " + cu?.Customer_LName) + "</p>"
                    + "<p>مبلغ: " + pay.OnlinePayment_Amount.ToString("N0") + "</p><p>درگاه: " + WebUtility.HtmlEncode(db.Get<Csh_Gateway>(pay.OnlinePayment_Gateway_Ref)?.Gateway_Name) + "</p>"
                    + "<p>وضعیت: " + (pay.OnlinePayment_Confirmed ? "پرداخت شده، کد پیگیری " + pay.OnlinePayment_BankRef : "پرداخت نشده") + "</p>"
                    + "<p>پرداخت آنلاین در این نسخه در دسترس نیست.</p>";
                return Page("درگاه پرداخت", body, 200);
            }, true);

            a.Get("/Help/App/index.html", c =>
            {
                var co = db.L<Pub_Company>().FirstOrDefault();
                string body = "<p>راهنمای نرم افزار " + WebUtility.HtmlEncode(co?.Company_Name) + " نسخه " + db.Config["Version"] + "</p><ul>"
                    + string.Concat(db.L<Pub_Branch>().Where(b => b.Branch_Company_Ref == co?.Company_ID).Select(b => "<li>" + WebUtility.HtmlEncode(b.Branch_Name + ": " + b.Branch_Phone + " - " + b.Branch_Address) + "</li>")) + "</ul>";
                return Page("راهنما", body, 200);
            }, true);
        }

        static IResult Page(string title, string body, int status) => Results.Text("<!DOCTYPE html><html dir=\"rtl\"><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title + "</h1>" + body + "</body></html>", "text/html; charset=utf-8", null, status);
    }
}
