// Stand-in for two servers that can't be had here: the settings service and the municipalities'
// TK2 booking backends, in one small ASP.NET Core app on 127.0.0.1.
//
// Start API (for test harnesses, in-process):
//     await using StubServerHandle server = await StubServer.StartAsync();   // port 0: a free port
//     server.BaseUrl        // "http://127.0.0.1:<port>": give it to the app as SETTINGS_HOST_URL
//                           // (Environment.SetEnvironmentVariable before the app's Setup runs)
//     server.LastSmsCode    // the last SMS code made (also printed to the console)
// Each start has fresh state from seed.json. Disposing stops the server.
// Seeded users (CPR number / password / activation code):
//     Sydby Kommune (TK2 2.8): Mette Hansen 0505821234 / Sydby2024 / SY7315, all rights, mother of
//         Emma (9) and Oliver (16, journal not shared); Lars Jensen 1709891234 / Sydby2024 / SY9902,
//         reminders and profile rights only; Oliver Hansen 1208081234 / Sydby2024 / SY4417, no
//         appointment rights; his own profile decides whether his mother sees his journal
//     Nordby Kommune (TK2 2.6): Anne Nielsen 1203901234 / Nordby2024 / NB4821
//
// Settings API (X-ApiKey must be the seed's ApiKey, the key the app sends; 401 otherwise):
//     GET Api/Settings/Version, GET Api/Settings/Municipality, GET Api/Settings/File?filename=
// TK2 API under each municipality's Url ({BaseUrl}/tk2/{MunicipalityCode}/), JSON in and out:
//     POST Login checks CPR number, password, activation code and backend version, and sets the
//     session cookie every other call needs (401 without it); the calls are mapped in StartAsync
//     and what they do is in Tk2Backend.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Shared.ServiceModel.Settings;

namespace Server
{
    public static class StubServer
    {
        const string SessionCookie = "TK2Session";
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions();

        public static async Task<StubServerHandle> StartAsync(int port = 0)
        {
            var state = new StubState
            {
                Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), Options)
            };
            foreach (var appointment in state.Seed.Municipalities.SelectMany(m => m.Appointments.Select(a => (m, a))))
            {
                var (m, a) = appointment;
                a.Start = Tk2Backend.ToUtc(Tk2Backend.DanishToday.AddDays(a.DaysFromToday) + TimeSpan.Parse(a.At));
                a.End = a.Start.AddMinutes(a.Minutes);
                Tk2Backend.Place(a, m.Clinics.First(c => c.Id == a.ClinicId));
            }

            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();

            var settings = app.MapGroup("/Api/Settings").AddEndpointFilter(async (c, next) =>
                c.HttpContext.Request.Headers["X-ApiKey"] == state.Seed.ApiKey ? await next(c) : Results.Unauthorized());
            settings.MapGet("Version", () => Json(state.Seed.SettingsApiVersion));
            settings.MapGet("Municipality", () => Json(state.Seed.Municipalities.Cast<MunicipalityDto>().ToList()));
            settings.MapGet("File", (string filename) =>
            {
                var path = Path.Combine(AppContext.BaseDirectory, "images", Path.GetFileName(filename));
                return File.Exists(path) ? Results.Bytes(File.ReadAllBytes(path), "image/png") : Results.NotFound();
            });

            var tk2 = app.MapGroup("/tk2/{code:int}").AddEndpointFilter(async (c, next) =>
            {
                var h = c.HttpContext;
                await state.Gate.WaitAsync();
                try
                {
                    var m = state.Seed.Municipalities.FirstOrDefault(x => x.MunicipalityCode.ToString() == (string)h.Request.RouteValues["code"]);
                    Account account = null;
                    if (m == null || (!h.Request.Path.Value.EndsWith("/Login") && (!h.Request.Cookies.TryGetValue(SessionCookie, out var token)
                        || !state.Sessions.TryGetValue(token, out account) || !m.Users.Contains(account))))
                    {
                        return m == null ? Results.NotFound() : Results.Unauthorized();
                    }
                    h.Items[nameof(Tk2Backend)] = new Tk2Backend(state, m, account);
                    return await next(c);
                }
                catch (UnauthorizedAccessException)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }
                catch (InvalidOperationException)
                {
                    return Results.NotFound();
                }
                finally
                {
                    state.Gate.Release();
                }
            });
            tk2.MapPost("Login", (HttpContext h, LoginRequest r) =>
            {
                var account = Backend(h).Login(r);
                if (account != null)
                {
                    var token = Guid.NewGuid().ToString("N");
                    state.Sessions[token] = account;
                    h.Response.Cookies.Append(SessionCookie, token, new CookieOptions { Path = $"/tk2/{h.Request.RouteValues["code"]}", HttpOnly = true });
                }
                return Json(account != null);
            });
            Get(tk2, "LoggedInUserId", (b, q) => b.LoggedInUserId());
            Get(tk2, "AccessFlags", (b, q) => b.AccessFlags());
            Get(tk2, "MobileAppSettings", (b, q) => b.MobileAppSettings());
            Get(tk2, "ApiVersion", (b, q) => b.ApiVersion());
            Get(tk2, "Reminders", (b, q) => b.Reminders());
            Get(tk2, "Patients", (b, q) => b.Patients(Int(q, "personId"), bool.Parse(q["journalAccessOnly"])));
            Get(tk2, "Appointments", (b, q) => b.Appointments(Int(q, "userId")));
            Get(tk2, "BookingNeeds", (b, q) => b.BookingNeeds(Int(q, "userId")));
            Get(tk2, "BookingNeed", (b, q) => b.BookingNeed(Int(q, "needId"), Int(q, "patientId")));
            Get(tk2, "TimeSlots", (b, q) => b.TimeSlots(Int(q, "patientId"), Int(q, "clinicId"), Date(q, "start"), Date(q, "end"), Int(q, "bookingNeedId")));
            Get(tk2, "EditTimeSlots", (b, q) => b.EditTimeSlots(Int(q, "appointmentId"), Date(q, "date")));
            Get(tk2, "Appointments_LimitTimeSlotDays", (b, q) => b.LimitTimeSlotDays());
            Get(tk2, "Appointments_DisableCancelAppointment", (b, q) => b.DisableCancelAppointment());
            Get(tk2, "Appointments_ShowEmergencyAppointments", (b, q) => b.ShowEmergencyAppointments());
            Get(tk2, "ContactText", (b, q) => b.ContactText());
            Get(tk2, "ContactClinics", (b, q) => b.ContactClinics());
            Get(tk2, "HealthSchemes", (b, q) => b.HealthSchemes(Int(q, "userId")));
            Get(tk2, "AllowAccessToJournalDocumentsAndHealthScheme", (b, q) => b.AllowAccessToJournalDocumentsAndHealthScheme(Int(q, "userId"), Int(q, "personId")));
            Get(tk2, "JournalEntries", (b, q) => b.JournalEntries(Int(q, "personId")));
            Get(tk2, "Messages", (b, q) => b.Messages(Int(q, "personId")));
            Get(tk2, "MessageAttachment", (b, q) => b.MessageAttachment(Int(q, "messageId")));
            Get(tk2, "EmergencyAppointmentPatients", (b, q) => b.EmergencyAppointmentPatients(Int(q, "userId")));
            Get(tk2, "EmergencyTimeSlots", (b, q) => b.EmergencyTimeSlots(Int(q, "patientId"), Date(q, "date")));
            Post<BookingRequest>(tk2, "AppointmentCreate", (b, r) => b.AppointmentCreate(r));
            Post<BookingRequest>(tk2, "AppointmentEdit", (b, r) => b.AppointmentEdit(r));
            Post<BookingRequest>(tk2, "AppointmentCancel", (b, r) => b.AppointmentCancel(r));
            Post<BookingRequest>(tk2, "EmergencyAppointmentCreate", (b, r) => b.EmergencyAppointmentCreate(r));
            Post<Core.DomainModels.Person>(tk2, "HealthScheme", (b, r) => b.HealthScheme(r));
            Post<Core.DomainModels.Person>(tk2, "Profile", (b, r) => b.Profile(r));
            Post<MessageRequest>(tk2, "MessageRead", (b, r) => b.MessageRead(r));
            Post<SmsRequest>(tk2, "SmsCode", (b, r) => b.SmsCode(r));
            Post<SmsRequest>(tk2, "SmsCodeValidation", (b, r) => b.SmsCodeValidation(r));

            await app.StartAsync();
            var baseUrl = app.Urls.First().TrimEnd('/');
            state.Seed.Municipalities.ForEach(m => m.Url = baseUrl + m.Url);
            return new StubServerHandle(app, baseUrl, state);
        }

        static Tk2Backend Backend(HttpContext h) => (Tk2Backend)h.Items[nameof(Tk2Backend)];

        /// <summary>Serialized here, inside the gate, so no other call changes the data meanwhile.</summary>
        static IResult Json(object value) => Results.Content(JsonSerializer.Serialize(value, Options), "application/json");

        static int Int(IQueryCollection q, string name) => int.Parse(q[name]);

        static DateTime Date(IQueryCollection q, string name) => DateTime.Parse(q[name]);

        static void Get(RouteGroupBuilder group, string name, Func<Tk2Backend, IQueryCollection, object> call) =>
            group.MapGet(name, (HttpContext h) => Json(call(Backend(h), h.Request.Query)));

        static void Post<T>(RouteGroupBuilder group, string name, Func<Tk2Backend, T, object> call) =>
            group.MapPost(name, (HttpContext h, T body) => Json(call(Backend(h), body)));
    }

    public sealed class StubServerHandle : IAsyncDisposable
    {
        readonly WebApplication app;

        internal StubServerHandle(WebApplication app, string baseUrl, StubState state)
        {
            this.app = app;
            BaseUrl = baseUrl;
            State = state;
        }

        public string BaseUrl { get; }

        public string LastSmsCode => State.LastSmsCode;

        internal StubState State { get; }

        internal Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }

    public class StubState
    {
        public Seed Seed { get; set; }
        public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1);
        public Dictionary<string, Account> Sessions { get; } = new Dictionary<string, Account>();
        public Dictionary<(int, int, string), string> SmsCodes { get; } = new Dictionary<(int, int, string), string>();
        public string LastSmsCode { get; set; }
    }
}
