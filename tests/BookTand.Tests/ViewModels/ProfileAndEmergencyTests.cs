/*
 * Drives the profile and extra-appointment view models against shared test doubles. Each backend
 * call is scripted by name with a lambda over its arguments. Each test loads data, then changes
 * fields or selections and executes commands. It then checks the view-model state, the arguments
 * the repository double last received, and how many dialogs were shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainModels;
using Presentation.Forms.ViewModels;
using Xunit;

namespace BookTand.Tests.ViewModels
{
    /// <summary>
    /// xUnit runs the tests of the "Resolver" collection one after another, not in parallel.
    /// </summary>
    [Collection("Resolver")]
    public class ProfileAndEmergencyTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so every test starts with its own doubles.
        /// </summary>
        private readonly Doubles doubles = new Doubles();

        [Fact]
        public async Task TheSmsCodeIsSentForTheMobileNumberAndAWrongCodeIsRefused()
        {
            // The user id comes back as the string "7", and the profile in use must be the person
            // with Id 7, as the final argument check shows.
            doubles.Session.Answers["get_UserId"] = args => "7";
            doubles.Answer<IList<Person>>("GetPatientsAsync", args => new List<Person> { new Person { Id = 8 }, new Person { Id = 7, Mobile = "12" } });
            // The stored mobile "12" is refused with "For kort", so the first send must leave
            // IsSmsCodeSent false; any other number succeeds.
            doubles.Answer("SendSmsCodeAsync", args => (string)args[1] == "12" ? "For kort" : "success");
            doubles.Answer("ValidateSmsCodeAsync", args => (string)args[2] == "1234");
            var profile = new ProfileViewModel(doubles.ExceptionHandler);
            await profile.LoadAsync();

            profile.SendSmsCodeCommand.Execute(null);
            Assert.False(profile.IsSmsCodeSent);
            profile.SelectedPerson.Mobile = "12345678";
            profile.SendSmsCodeCommand.Execute(null);
            profile.SelectedPerson.MobileNumberValidationCode = "0000";
            profile.ValidateSmsCodeCommand.Execute(null);
            // A wrong code leaves the sent flag on and validation off.
            Assert.True(profile.IsSmsCodeSent);
            Assert.False(profile.IsSmsCodeValidated);
            profile.SelectedPerson.MobileNumberValidationCode = "1234";
            profile.ValidateSmsCodeCommand.Execute(null);

            // Once 1234 is accepted, the sent flag is cleared and the person is marked validated.
            Assert.True(profile.IsSmsCodeValidated);
            Assert.False(profile.IsSmsCodeSent);
            Assert.True(profile.SelectedPerson.MobileNumberValidated);
            // Validation receives the person id, the new mobile and the typed code, in that order.
            Assert.Equal(new object[] { 7, "12345678", "1234" }, doubles.Repository.Calls.Last().Args);
            // Exactly two dialogs are expected across both sends and both validations.
            Assert.Equal(2, doubles.Dialogs.Calls.Count);
        }

        /// <summary>
        /// The first row expects a fixed confirmation for "success"; the second expects any other
        /// backend answer shown unchanged.
        /// </summary>
        [Theory]
        [InlineData("success", "Dine ændringer er gemt.")]
        [InlineData("E-mail skal være udfyldt.", "E-mail skal være udfyldt.")]
        public async Task SavingSendsTheChosenConsentAndShowsTheBackendsAnswer(string answer, string shown)
        {
            doubles.Answer<IList<Person>>("GetPatientsAsync", args => new List<Person>
            {
                new Person
                {
                    Id = 7,
                    ConsentForParentChildRelation = GenereltSamtykkeValgMuligheder.ValgA,
                    ConsentOptions = { [GenereltSamtykkeValgMuligheder.ValgA] = "A", [GenereltSamtykkeValgMuligheder.ValgB] = "B" }
                }
            });
            doubles.Answer("SaveProfileAsync", args => answer);
            var profile = new ProfileViewModel(doubles.ExceptionHandler);
            await profile.LoadAsync();
            // The option selected on load follows the stored consent ValgA, named "A".
            Assert.Equal("A", profile.SelectedPerson.SelectedConsentOptionsViewModel.Name);

            // Picking the second option view model must save ValgB onto the person.
            profile.SelectedPerson.SelectedConsentOptionsViewModel = profile.SelectedPerson.ConsentOptionsViewModels[1];
            profile.SaveSelectedProfileCommand.Execute(null);

            Assert.Equal(GenereltSamtykkeValgMuligheder.ValgB, ((Person)doubles.Repository.Calls.Last().Args[0]).ConsentForParentChildRelation);
            // Single fails unless exactly one dialog was shown.
            Assert.Equal(shown, doubles.Dialogs.Calls.Single().Args[0]);
        }

        [Fact]
        public void AnExtraAppointmentPatientCarriesItsChecksAndGetsTheSlotsOfThePickedDate()
        {
            doubles.Answer<IList<Person>>("GetEmergencyAppointmentPatientsAsync", args => new List<Person>
            {
                new Person { Id = 8, RequiresConfirmation = true, IsHealthSchemeTooOld = true, IsConsentSet = false },
                new Person { Id = 9, GivenNames = "Ida", SurName = "Hansen" }
            });
            var date = new DateTime(2030, 3, 4);
            // Only the exact picked date yields a slot; any other date gets none.
            doubles.Answer<IEnumerable<Appointment>>("GetEmergencyAppointmentTimeSlotsAsync", args => (DateTime)args[1] == date
                ? new[] { new Appointment { Start = date.AddHours(8), PersonelId = 5 } }
                : new Appointment[0]);
            doubles.Answer("GetAppointments_LimitTimeSlotDays", args => date.AddDays(30));

            // .Result blocks until the patient list task completes, since this test is
            // synchronous.
            var patients = new EmergencyAppointmentPatientsViewModel().Patients.Result;
            Assert.Equal(new[] { (true, true, false), (false, false, true) },
                patients.Select(patient => (patient.RequiresConfirmation, patient.IsHealthSchemeTooOld, patient.IsConsentSet)));

            var create = new EmergencyAppointmentCreateViewModel(patients[1]);
            Assert.False(create.HasAppointmentsOnSelectedDate);
            create.SelectedDate = date;

            Assert.True(create.HasAppointmentsOnSelectedDate);
            Assert.Equal(date.AddDays(30), create.DatePickerMax);
            // Slots are fetched with patient id 9 and the picked date.
            Assert.Equal(new object[] { 9, date }, doubles.Repository.Calls.Last().Args);
            var slot = create.AvailableAppointments.Result.Single();
            // The slot starting at 08:00 on the double is expected at 09:00, an hour later, and
            // carries the patient id rather than PersonelId 5.
            Assert.Equal((9, date.AddHours(9)), (slot.PatientId, slot.Date));
        }
    }
}
