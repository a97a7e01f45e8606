/*
 * Integration tests that start the stub server, read the municipality list from its settings
 * endpoint, and drive TK2Repository through a real TK2ApiClient and TK2UserSession. xUnit builds a
 * new instance of the class for each test and calls InitializeAsync before it and DisposeAsync
 * after it, so every test gets its own server and an empty cookie container. Each test logs in
 * first; the login test shows that GetLoggedInUserId throws until a login succeeds.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Core.DomainModels;
using Infrastructure.DataAccess;
using Presentation.Forms.ApiClients;
using Presentation.Forms.Business;
using Server;
using Shared.Configuration;
using Xunit;

namespace BookTand.Tests.DataAccess
{
    /// <summary>
    /// The repository through the real client and session against the stub server, logged in to
    /// the 2.8 municipality the settings service lists.
    /// </summary>
    public class TK2RepositoryTests : IAsyncLifetime
    {
        private StubServerHandle server;
        private TK2Repository repository;

        public async Task InitializeAsync()
        {
            server = await StubServer.StartAsync();
            // Only the host comes from the stub; the API key is reused from the shared
            // configuration.
            var apiSettings = new ApiSettings { HostUrl = server.BaseUrl, ApiKey = SharedConfigurationFactory.CreateApiSettings().ApiKey };
            // The settings request also goes to the stub, so the municipality URL the session uses
            // is whatever the stub lists.
            var municipalities = await new SettingsRepository(new SettingsApiClient(apiSettings), null).GetMunicipalitySettingsAsync();
            var session = new TK2UserSession
            {
                CookieContainer = new CookieContainer(),
                MunicipalityBaseAddress = municipalities.Single(m => m.Tk2BackendVersion == "2.8").Url
            };
            repository = new TK2Repository(new TK2ApiClient(session));
        }

        public async Task DisposeAsync() => await server.DisposeAsync();

        /// <summary>
        /// The default password is the one that succeeds, and the first test passes another to
        /// reach the failure path. The version argument matches the municipality picked in setup.
        /// </summary>
        private Task<bool> LoginAsync(string password = "Sydby2024") =>
            repository.LoginAsync(new UserDto { CprNumber = "0505821234", Password = password, ActivationCode = "SY7315" }, "2.8");

        [Fact]
        public async Task Login_needs_the_right_password_and_gives_the_user_id()
        {
            Assert.False(await LoginAsync("Sydby2025"));
            // Before any successful login, the user id lookup fails with HttpRequestException
            // instead of returning a value.
            await Assert.ThrowsAsync<HttpRequestException>(() => repository.GetLoggedInUserId());

            Assert.True(await LoginAsync());
            Assert.Equal("2001", await repository.GetLoggedInUserId());
        }

        [Fact]
        public async Task A_booked_slot_is_no_longer_offered()
        {
            await LoginAsync();
            var need = (await repository.GetAppointmentBookingNeedsAsync("2001")).First();
            // Steps forward from tomorrow past Saturday and Sunday; if today is Friday, Saturday
            // and Sunday are skipped and the search ends on Monday. First() below throws if the
            // stub offers no slot that day.
            var day = DateTime.Today.AddDays(1);
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
            {
                day = day.AddDays(1);
            }
            var slot = (await repository.GetAppointmentTimeSlotsAsync(need.PatientId, need.ClinicId, day, day, need.Id, need.LengthInMinutes)).First();
            // Slots come back in UTC, but AppointmentCreateSubmit is given Copenhagen local time;
            // converting keeps the booked start equal to slot.Start, which the checks below
            // compare.
            var danishTime = TimeZoneInfo.ConvertTimeFromUtc(slot.Start, TimeZoneInfo.FindSystemTimeZoneById("Europe/Copenhagen"));

            Assert.Equal("success", await repository.AppointmentCreateSubmit(need.PatientId, need.Id, danishTime, "Første tid", slot.PersonelId, slot.PersonelName));

            var slots = await repository.GetAppointmentTimeSlotsAsync(need.PatientId, need.ClinicId, day, day, need.Id, need.LengthInMinutes);
            // After booking, that start must be gone from the offered slots and must appear among
            // the user's appointments for the same patient.
            Assert.DoesNotContain(slots, s => s.Start == slot.Start);
            Assert.Contains(await repository.GetAppointmentsAsync("2001"), a => a.Start == slot.Start && a.PersonId == need.PatientId);
        }

        [Fact]
        public async Task A_cancelled_appointment_is_gone()
        {
            await LoginAsync();
            // First with a predicate throws if user 2001 has no editable appointment, so the test
            // needs at least one.
            var appointment = (await repository.GetAppointmentsAsync("2001")).First(a => a.Editable);

            Assert.Equal("success", await repository.AppointmentCancelSubmit(appointment.Id));

            Assert.DoesNotContain(await repository.GetAppointmentsAsync("2001"), a => a.Id == appointment.Id);
        }
    }
}
