// Stand-in for the institute's server: start-up, request plumbing and the in-memory store loaded from seed.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace SolmedexApi
{
    public static class SolmedexServer
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            Build(i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080").Run();
        }

        // A fresh server on the given URL with a fresh store from seed.json.
        // Tests reach the store with app.Services.GetRequiredService<Store>() (e.g. Store.MarkOrderPaid).
        public static WebApplication Build(string url)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, Args = new[] { "--hostBuilder:reloadConfigOnChange=false" } });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var db = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(db);
            var app = builder.Build();
            app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(db.FilesDir, true));
            var api = new Api { App = app, Db = db };
            BaseRoutes.Map(api);
            AccountRoutes.Map(api);
            AdminRoutes.Map(api);
            CustomerRoutes.Map(api);
            StudentRoutes.Map(api);
            TeacherRoutes.Map(api);
            AppsRoutes.Map(api);
            return app;
        }
    }

    public class Bare
    {
        public string Text;
        public Bare(object v) { Text = Convert.ToString(v, CultureInfo.InvariantCulture); }
    }

    public class Ctx
    {
        public HttpContext H;
        public Store Db;
        public Account User;
        public string BodyText;
        public IFormCollection Form;
        public string Q(string n) => H.Request.Query[n].ToString();
        public long L(string n) => long.TryParse(Q(n), out var v) ? v : 0;
        public T Body<T>() => JsonConvert.DeserializeObject<T>(BodyText);
        public long MyCustomerId => Db.L<Solmedex.Model.Tables.Pub_Customer>().Where(x => User != null && x.Customer_UserID == User.UserID).Select(x => x.Customer_ID).FirstOrDefault();
    }

    public class Api
    {
        public WebApplication App;
        public Store Db;

        public void Get(string path, Func<Ctx, object> f, bool open = false) => App.MapGet(path, h => Run(h, f, open));
        public void Put(string path, Func<Ctx, object> f, bool open = false) => App.MapPut(path, h => Run(h, f, open));
        public void Post(string path, Func<Ctx, object> f, bool open = false) => App.MapPost(path, h => Run(h, f, open));
        public void Del(string path, Func<Ctx, object> f, bool open = false) => App.MapDelete(path, h => Run(h, f, open));

        async Task Run(HttpContext h, Func<Ctx, object> f, bool open)
        {
            var c = new Ctx { H = h, Db = Db };
            if (h.Request.HasFormContentType)
            {
                c.Form = await h.Request.ReadFormAsync();
            }
            else
            {
                c.BodyText = await new StreamReader(h.Request.Body).ReadToEndAsync();
            }
            string auth = h.Request.Headers.Authorization.ToString();
            object r;
            lock (Db)
            {
                c.User = auth.StartsWith("Bearer ") ? Db.UserOf(auth.Substring(7).Trim()) : null;
                r = !open && c.User == null ? Results.Unauthorized() : f(c);
                if (r is Bare b)
                {
                    r = Results.Text(b.Text, "text/plain; charset=utf-8");
                }
                else if (!(r is IResult))
                {
                    r = Results.Text(Store.Json(r), "application/json; charset=utf-8");
                }
            }
            await ((IResult)r).ExecuteAsync(h);
        }

        public static IResult Fail(string message, int status = 400) => Results.Text(JsonConvert.SerializeObject(message), "application/json; charset=utf-8", null, status);
    }

    public class Account
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public Guid UserID { get; set; }
        public List<string> Roles { get; set; }
    }

    public class Store
    {
        static readonly Assembly AppAssembly = typeof(Solmedex.Model.Tables.Pub_Customer).Assembly;
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { ContractResolver = new WritableOnly(), DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };

        public Dictionary<Type, IList> Tables = new Dictionary<Type, IList>();
        public Dictionary<string, string> Config = new Dictionary<string, string>();
        public Dictionary<string, (Account User, DateTime Expires)> Tokens = new Dictionary<string, (Account, DateTime)>();
        public string FilesDir;

        public Store(string seedPath)
        {
            FilesDir = Path.Combine(Path.GetTempPath(), "SolmedexApi", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FilesDir);
            var seed = JObject.Parse(File.ReadAllText(seedPath));
            var shift = DateTime.Today - seed.Value<DateTime>("Today").Date;
            foreach (var p in seed.Properties())
            {
                if (p.Name == "Today")
                {
                    continue;
                }
                if (p.Name == "Config")
                {
                    Config = p.Value.ToObject<Dictionary<string, string>>();
                    continue;
                }
                if (p.Name == "Files")
                {
                    foreach (var f in ((JObject)p.Value).Properties())
                    {
                        File.WriteAllText(Path.Combine(FilesDir, f.Name), f.Value.ToString());
                    }
                    continue;
                }
                var type = FindType(p.Name) ?? throw new Exception("seed.json: no model class " + p.Name);
                var list = (IList)p.Value.ToObject(typeof(List<>).MakeGenericType(type));
                foreach (var row in list)
                {
                    foreach (var dp in type.GetProperties().Where(x => x.CanWrite && (x.PropertyType == typeof(DateTime) || x.PropertyType == typeof(DateTime?))))
                    {
                        var v = (DateTime?)dp.GetValue(row);
                        if (v != null && v.Value != default)
                        {
                            dp.SetValue(row, v.Value + shift);
                        }
                    }
                }
                Tables[type] = list;
            }
        }

        static readonly Dictionary<string, Type> AppModels = AppAssembly.GetTypes().Where(t => t.Namespace != null && t.Namespace.StartsWith("Solmedex.Model")).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        // a table of the seed: the store's own row class of that name, else the app's model class
        public static Type FindType(string name) => typeof(Store).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.Namespace == "SolmedexApi") ?? AppModels.GetValueOrDefault(name);

        public List<T> L<T>()
        {
            if (!Tables.TryGetValue(typeof(T), out var l))
            {
                Tables[typeof(T)] = l = new List<T>();
            }
            return (List<T>)l;
        }

        static PropertyInfo IdProp(Type t) => t.GetProperties().FirstOrDefault(p => p.Name.EndsWith("_ID") && p.PropertyType == typeof(long));

        public static long Id(object row) => (long)IdProp(row.GetType()).GetValue(row);

        public T Get<T>(long id) => L<T>().FirstOrDefault(x => Id(x) == id);

        public T Add<T>(T row)
        {
            var list = L<T>();
            IdProp(typeof(T)).SetValue(row, list.Count == 0 ? 1 : list.Max(x => Id(x)) + 1);
            list.Add(row);
            return row;
        }

        public bool Remove<T>(long id) => L<T>().RemoveAll(x => Id(x) == id) > 0;

        // A view row: a new T filled from the sources by property name. The first value wins; a row's zero/false/empty value
        // gives way to a later source's (an anonymous object's values always count: they are the computed ones).
        public static T As<T>(params object[] src) => (T)As(typeof(T), src);

        // The same for the app's model class of that name (views and tables the store keeps in its own rows).
        public static object As(string typeName, params object[] src) => As(AppModels[typeName], src);

        static object As(Type t, object[] src)
        {
            var target = Activator.CreateInstance(t);
            var done = new HashSet<string>();
            foreach (var s in src.Where(x => x != null))
            {
                bool computed = s.GetType().Name.Contains("AnonymousType");
                foreach (var (name, v) in Values(s))
                {
                    var tp = t.GetProperty(name);
                    if (v == null || tp == null || !tp.CanWrite || tp.GetSetMethod() == null || done.Contains(name))
                    {
                        continue;
                    }
                    if (!computed && tp.PropertyType.IsValueType && Nullable.GetUnderlyingType(tp.PropertyType) == null && v.Equals(Activator.CreateInstance(v.GetType())))
                    {
                        continue;
                    }
                    tp.SetValue(target, Conv(v, tp.PropertyType));
                    done.Add(name);
                }
            }
            return target;
        }

        static IEnumerable<(string, object)> Values(object s)
        {
            if (s is IDictionary<string, object> d)
            {
                return d.Select(x => (x.Key, x.Value));
            }
            return s.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && IsPlain(p.PropertyType)).Select(p => (p.Name, p.GetValue(s)));
        }

        static bool IsPlain(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        static object Conv(object v, Type t)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsInstanceOfType(v))
            {
                return v;
            }
            if (u == typeof(string))
            {
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (u == typeof(Guid))
            {
                return Guid.Parse(v.ToString());
            }
            if (u == typeof(bool) && v is string sb)
            {
                return sb == "1" || sb.ToLower() == "true";
            }
            return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }

        // Copies the plain properties the two objects share, except the named ones.
        public static void CopyInto(object src, object dst, params string[] except)
        {
            foreach (var (name, v) in Values(src))
            {
                var tp = dst.GetType().GetProperty(name);
                if (tp != null && tp.CanWrite && tp.GetSetMethod() != null && !except.Contains(name))
                {
                    tp.SetValue(dst, v == null ? null : Conv(v, tp.PropertyType));
                }
            }
        }

        public static string Json(object o) => JsonConvert.SerializeObject(o, JsonSettings);

        class WritableOnly : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
            {
                var all = base.CreateProperties(type, ms);
                return type.Name.Contains("AnonymousType") ? all : all.Where(p => p.Writable).ToList();
            }
        }

        public Account AccountOf(string userName) => L<Account>().FirstOrDefault(x => x.UserName == userName);

        public Account UserOf(string token) => Tokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow ? t.User : null;

        public string IssueToken(Account user, DateTime expires)
        {
            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            Tokens[token] = (user, expires);
            return token;
        }

        // The bank's answer for an online payment: only a test calls this (the gateway page never does).
        public bool MarkOrderPaid(long orderId, string bankRef = null)
        {
            lock (this)
            {
                var pay = L<Csh_OnlinePayment>().FirstOrDefault(x => x.OnlinePayment_OrderID == orderId);
                if (pay == null || pay.OnlinePayment_Confirmed)
                {
                    return false;
                }
                pay.OnlinePayment_Confirmed = true;
                pay.OnlinePayment_BankRef = bankRef ?? (100000000 + orderId).ToString();
                Add(new Solmedex.Model.Views.CashPaymentCredit
                {
                    Payment_Branch_Ref = pay.OnlinePayment_Branch_Ref,
                    Payment_Customer_Ref = pay.OnlinePayment_Customer_Ref,
                    Payment_Date = DateTime.Now,
                    Payment_Price = pay.OnlinePayment_Amount,
                    Payment_Kind = 1,
                    PaymentType_Name = "پرداخت آنلاین",
                    Credit_Description = "افزایش اعتبار، سفارش " + orderId
                });
                return true;
            }
        }
    }
}
