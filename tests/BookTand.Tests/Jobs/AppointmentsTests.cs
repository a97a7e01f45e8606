/*
 * Runs the appointment jobs end to end through AppDriver: each test starts a fresh app and server,
 * logs a new user in, opens the appointments page from the menu and then taps buttons, rows and
 * dialog buttons as a user would. The private helpers chain the common paths, from the list to
 * details, needs or extra patients, on to a create page and a chosen slot. Each helper waits for
 * the next page and for its NotifyTaskCompletion to finish before reading rows, because the lists
 * load asynchronously. Several tests change app.Server.State.Seed, before login or mid-test, so
 * the backend answers differently. Dialogs are checked and answered oldest first.
 */
using System;
using System.Linq;
using BookTand.Tests.Harness;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    /// <summary>Jobs 7 to 11: see, book, book extra, move and cancel appointments, as Mette on Sydby (2.8) unless said.</summary>
    public class AppointmentsTests
    {
        [Fact]
        public void TheListShowsTheFamilysAppointmentsInDanishTimeAndTheDetailsTheConsentInfo()
        {
            // Disposing the driver stops the host and the server and deletes the data folder, so
            // every test starts logged out with an unchanged seed.
            using (var app = AppDriver.Start())
            {
                var page = LogInAndOpenAppointments(app);

                // seed.json books them at 09:00, 10:00 and 13:00 Danish time; the backend sends UTC.
                Assert.Equal(new[] { "Emma Hansen kl. 09.00", "Oliver Hansen kl. 10.00", "Mette Hansen kl. 13.00" },
                    Appointments(app).Select(a => a.PatientName + " kl. " + a.DateString.Split(" kl. ")[1]));
                // Find throws if the label is missing, so the label must exist; it only has to be
                // hidden once appointments are loaded.
                Assert.False(app.OnMainThread(() => app.Find<Label>(l => l.Text == AppResources.AppointmentsPage_NoAppointmentsFound_LabelText).IsVisible));

                var details = OpenDetails(app, "Emma Hansen");
                Assert.Equal("Kontrol", app.OnMainThread(() => details.ViewModel.MeetingDescription));
                // The consent label is tested through its parent, whose visibility governs whether
                // the text shows.
                Assert.True(app.OnMainThread(() => ((VisualElement)app.Find<Label>(l => l.Text == AppResources.AppointmentCreatePage_ShowConsentInfoOnBookingConfirmation_DialogText).Parent).IsVisible));
            }
        }

        [Fact]
        public void MovingAnAppointmentTakesTheChosenFreeSlotAndTheListShowsTheNewTime()
        {
            using (var app = AppDriver.Start())
            {
                LogInAndOpenAppointments(app);
                OpenDetails(app, "Emma Hansen");
                app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Edit_ButtonText));
                var edit = app.WaitForPage<AppointmentEditPage>();
                // PickFirstSlot leaves the edit page by tapping a slot; the returned row's
                // DateString is what the later messages and the list must repeat.
                var slot = PickFirstSlot(app, () => edit.ViewModel.AvailableAppointments);

                app.WaitForPage<AppointmentEditSummaryPage>();
                app.Type(app.Find<Editor>("commentEntry"), "Kommer med bus");
                app.Tap(app.FindButton(AppResources.AppointmentEditSummaryPage_Confirm_ButtonText));
                // The summary's confirm button opens a confirmation dialog whose accept button
                // carries the same resource text.
                app.Answer(AppResources.AppointmentEditSummaryPage_Confirm_ButtonText);
                // The success message is the resource text followed directly by the slot's
                // DateString, so the booked time must match the tapped row exactly.
                AssertDialog(app, AppResources.AppointmentEditSummaryPage_AppointmentChanged_DialogMessage + slot.DateString);

                // Answering the success dialog returns to the list, which reloads; the rows are
                // read only after that reload completes.
                WaitForAppointments(app);
                var moved = Appointments(app).Single(a => a.PatientName == "Emma Hansen");
                Assert.Equal(slot.DateString, moved.DateString);
                Assert.Equal("Kommer med bus", moved.Comment);
            }
        }

        [Fact]
        public void CancellingAnAppointmentTakesItOffTheList()
        {
            using (var app = AppDriver.Start())
            {
                LogInAndOpenAppointments(app);
                OpenDetails(app, "Emma Hansen");
                app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Cancel_ButtonText));
                app.WaitForPage<AppointmentCancelSummaryPage>();
                app.Tap(app.FindButton(AppResources.AppointmentCancelSummaryPage_ConfirmCancel_ButtonText));
                // Confirming on the summary page cancels at once; the only dialog is the
                // cancellation message.
                AssertDialog(app, AppResources.AppointmentCancelSummaryPage_AppointmentCancellation_DialogMessage);

                WaitForAppointments(app);
                Assert.DoesNotContain(Appointments(app), a => a.PatientName == "Emma Hansen");
            }
        }

        [Fact]
        public void BookingANeedTakesTheSlotWhichIsThenNoLongerOfferedAndListsTheAppointment()
        {
            using (var app = AppDriver.Start())
            {
                var appointmentsPage = LogInAndOpenAppointments(app);
                var needs = OpenNeeds(app, appointmentsPage);
                // Needs are grouped per patient; each group's Name is the patient and its items
                // the need descriptions, in the order the backend sends them.
                Assert.Equal(new[] { "Emma Hansen: Undersøgelse, Fluorbehandling", "Oliver Hansen: Tandregulering, kontrol" },
                    app.OnMainThread(() => needs.ViewModel.GroupedData.Result.Select(g => g.Name + ": " + string.Join(", ", g.Select(n => n.Description)))));

                var create = OpenCreate(app, needs, "Fluorbehandling");
                var slot = PickFirstSlot(app, () => create.ViewModel.AvailableAppointments);
                app.WaitForPage<AppointmentCreateSummaryPage>();
                // The only image with a gesture recognizer on the summary page is the one that
                // opens the consent text.
                app.Tap(app.Find<Image>(i => i.GestureRecognizers.Count > 0));
                // The municipality's consent text, in the device's language.
                Assert.StartsWith("Sydby", app.WaitForDialog().Message);
                app.Answer(AppResources.DialogService_PromptDialog_DefaultPositiveText);
                app.Type(app.Find<Editor>("commentEntry"), "Efter skole");
                app.Tap(app.Find<Button>("CreateButton"));
                // The create button opens the same confirmation dialog as a move, with the same
                // accept text.
                app.Answer(AppResources.AppointmentEditSummaryPage_Confirm_ButtonText);
                AssertDialog(app, AppResources.AppointmentCreateSummaryPage_AppointmentCreated_DialogMessage + slot.DateString);
                // The need asks for the consent info after booking.
                AssertDialog(app, AppResources.AppointmentCreatePage_ShowConsentInfoOnBookingConfirmation_DialogText, AppResources.Common_Confirm_ButtonText);

                WaitForAppointments(app);
                Assert.Contains(Appointments(app), a => a.PatientName == "Emma Hansen" && a.DateString == slot.DateString && a.Comment == "Efter skole");
                // A second need is opened on the same day so the just-booked slot can be looked
                // for among the offered ones.
                create = OpenCreate(app, OpenNeeds(app, appointmentsPage), "Undersøgelse");
                app.Pick(app.Find<DatePicker>("datePicker"), slot.Date.Date);
                app.WaitUntil(() => create.ViewModel.AvailableAppointments.IsSuccessfullyCompleted, "the slots");
                // Without this check an empty slot list would also pass the DoesNotContain below.
                Assert.NotEmpty(app.Rows(app.Find<ListView>("appointmentListView")));
                Assert.DoesNotContain(app.Rows(app.Find<ListView>("appointmentListView")), s => ((AppointmentViewModel)s).DateString == slot.DateString);
            }
        }

        [Fact]
        public void BookingAnExtraAppointmentForAPatientListsIt()
        {
            using (var app = AppDriver.Start())
            {
                var patients = OpenExtraPatients(app, LogInAndOpenAppointments(app));
                // The account holder comes first, then the other family members, as the backend
                // lists them.
                Assert.Equal(new[] { "Mette Hansen", "Emma Hansen", "Oliver Hansen" }, app.Rows(patients).Select(p => ((EmergencyAppointmentPatientViewModel)p).Name));
                // Index 1 is the second row, the patient whose booking is then asserted.
                app.TapRow(patients, app.Rows(patients)[1]);
                var create = app.WaitForPage<EmergencyAppointmentCreatePage>();
                var slot = PickFirstSlot(app, () => create.ViewModel.AvailableAppointments);

                app.WaitForPage<EmergencyAppointmentCreateSummaryPage>();
                app.Tap(app.FindButton(AppResources.AppointmentCreateSummaryPage_ConfirmAppointment_ButtonText));
                app.Answer(AppResources.AppointmentEditSummaryPage_Confirm_ButtonText);
                AssertDialog(app, AppResources.AppointmentCreateSummaryPage_AppointmentCreated_DialogMessage + slot.DateString);

                WaitForAppointments(app);
                // Extra bookings carry the fixed meeting description "Ekstra tid (akut)" rather
                // than a need's description.
                Assert.Contains(Appointments(app), a => a.PatientName == "Emma Hansen" && a.DateString == slot.DateString && a.MeetingDescription == "Ekstra tid (akut)");
            }
        }

        /// <summary>Mette's own appointment has used up its moves; Oliver's is not editable. Neither is moved nor cancelled.</summary>
        [Theory]
        [InlineData("Mette Hansen", nameof(AppResources.Common_IsMaxMoveExceeded_DialogMessage))]
        [InlineData("Oliver Hansen", nameof(AppResources.Common_IsEditable_DialogMessage))]
        public void MovingAndCancellingAreRefusedWithTheirMessage(string patient, string editMessage)
        {
            using (var app = AppDriver.Start())
            {
                LogInAndOpenAppointments(app);
                var details = OpenDetails(app, patient);
                app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Edit_ButtonText));
                // Edit is refused by a dialog before any edit page opens; the resource name from
                // InlineData is resolved to its text here.
                AssertDialog(app, AppResources.ResourceManager.GetString(editMessage), AppResources.Common_Confirm_ButtonText);
                Assert.Same(details, app.CurrentPage);

                // The cancel button acts on IsCancelable, which is loaded from the backend after
                // the page opens.
                app.WaitUntil(() => details.ViewModel.IsCancelable, "the backend's cancel setting");
                app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Cancel_ButtonText));
                // The refusal may come either on the details page or only after the summary page's
                // confirm, so both paths are handled.
                if (app.CurrentPage is AppointmentCancelSummaryPage)
                {
                    app.Tap(app.FindButton(AppResources.AppointmentCancelSummaryPage_ConfirmCancel_ButtonText));
                }

                AssertDialog(app, AppResources.ResourceManager.GetString(editMessage));
                // Three appointments in the second seeded municipality, as the first test lists,
                // show that the backend neither removed nor added one.
                Assert.Equal(3, app.Server.State.Seed.Municipalities[1].Appointments.Count);
            }
        }

        /// <summary>Oliver's appointment is not editable; once the backend disables cancelling, a reload tells so and cancel is refused.</summary>
        [Fact]
        public void WhenTheBackendDisablesCancellingAReloadSaysSoAndCancelIsRefused()
        {
            using (var app = AppDriver.Start())
            {
                LogInAndOpenAppointments(app);
                var details = OpenDetails(app, "Oliver Hansen");
                app.WaitUntil(() => details.ViewModel.IsCancelable, "the backend's cancel setting");

                // The seed is changed after the details have loaded, so only an explicit reload
                // can see it.
                app.Server.State.Seed.Municipalities[1].DisableCancelAppointment = true;
                // LoadAsync is started on the main thread, but its task is waited on from the test
                // thread, which leaves the main thread free to run it; a false result means it
                // took over 30 seconds.
                Assert.True(app.OnMainThread(() => details.ViewModel.LoadAsync()).Wait(TimeSpan.FromSeconds(30)));
                Assert.False(app.OnMainThread(() => details.ViewModel.IsCancelable));

                app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Cancel_ButtonText));
                // The refusal dialog's Message is compared to the IsCancelable title resource.
                AssertDialog(app, AppResources.Common_IsCancelable_DialogTitle);
                Assert.Same(details, app.CurrentPage);
            }
        }

        /// <summary>Clinics open from midnight: the first slots of the chosen Danish day start on the day before in UTC.</summary>
        [Theory]
        [InlineData("book")]
        [InlineData("extra")]
        [InlineData("move")]
        public void SlotsJustAfterMidnightCountAsTheChosenDays(string job)
        {
            using (var app = AppDriver.Start())
            {
                var date = AWeekdayAhead();
                // Every clinic of the municipality opens only 00:00-01:00 on the chosen weekday;
                // this is set before login so the slots the app fetches already use it.
                app.Server.State.Seed.Municipalities[1].Clinics.ForEach(c => c.OpeningHours[date.DayOfWeek.ToString()] = "00:00-01:00");
                var appointmentsPage = LogInAndOpenAppointments(app);
                if (job == "book")
                {
                    OpenCreate(app, OpenNeeds(app, appointmentsPage), "Undersøgelse");
                }
                else if (job == "extra")
                {
                    var patients = OpenExtraPatients(app, appointmentsPage);
                    app.TapRow(patients, app.Rows(patients).Cast<EmergencyAppointmentPatientViewModel>().Single(p => p.Name == "Emma Hansen"));
                    app.WaitForPage<EmergencyAppointmentCreatePage>();
                }
                else
                {
                    OpenDetails(app, "Emma Hansen");
                    app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Edit_ButtonText));
                    app.WaitForPage<AppointmentEditPage>();
                }

                // dynamic covers the three slot pages, whose view models differ in type but share
                // AvailableAppointments and HasAppointmentsOnSelectedDate.
                dynamic slots = app.OnMainThread(() => app.CurrentPage.BindingContext);
                app.Pick(app.Find<DatePicker>("datePicker"), date);
                app.WaitUntil(() => (bool)slots.AvailableAppointments.IsSuccessfullyCompleted, "the slots");
                // The first slot starts at 00:00 Danish time, which is 22:00 or 23:00 UTC on the
                // day before; it must still show under the picked date, with Date equal to that
                // day at midnight.
                Assert.Equal(date, ((AppointmentViewModel)app.Rows(app.Find<ListView>("appointmentListView")).First()).Date);
                Assert.True(app.OnMainThread(() => (bool)slots.HasAppointmentsOnSelectedDate));
            }
        }

        [Fact]
        public void TheMoveCommentIsLimitedTo230CharactersLessTheExistingComment()
        {
            using (var app = AppDriver.Start())
            {
                // The existing comment is 16 characters long, which the limit subtracts.
                app.Server.State.Seed.Municipalities[1].Appointments.Single(a => a.Id == 51).Comment = "Flyttet en gang.";
                LogInAndOpenAppointments(app);
                OpenDetails(app, "Emma Hansen");
                app.Tap(app.FindButton(AppResources.AppointmentDetailsPage_Edit_ButtonText));
                var edit = app.WaitForPage<AppointmentEditPage>();
                PickFirstSlot(app, () => edit.ViewModel.AvailableAppointments);
                app.WaitForPage<AppointmentEditSummaryPage>();

                // The existing comment is shown above the field, which takes only the new text.
                var editor = app.Find<Editor>("commentEntry");
                Assert.True(string.IsNullOrEmpty(app.OnMainThread(() => editor.Text)));
                // 230 - 16 = 214 characters, the most the field may take.
                var allowed = new string('a', 230 - "Flyttet en gang.".Length);
                app.Type(editor, allowed);
                // Typing 215 characters must leave the field at the 214 allowed ones.
                app.Type(editor, allowed + "b");
                Assert.Equal(allowed, app.OnMainThread(() => editor.Text));
            }
        }

        [Fact]
        public void WithoutAppointmentAccessTheListAndCreateShowTheAccessMessage()
        {
            using (var app = AppDriver.Start())
            {
                // Lars has reminders and profile rights only.
                var page = LogInAndOpenAppointments(app, "Sydby Kommune", "1709891234", "Sydby2024", "SY9902");
                Assert.True(app.OnMainThread(() => app.Find<Label>("AccessLevelErrorMessage").IsVisible));
                Assert.False(app.OnMainThread(() => app.Find<ListView>("appointmentsListView").IsVisible));

                // The first toolbar item is the create action; without access it shows the access
                // message instead of the choice dialog.
                app.Tap(app.OnMainThread(() => page.ToolbarItems[0]));
                Assert.Equal(AppResources.Common_AccessLevel_MessageText, app.WaitForDialog().Message);
            }
        }

        /// <summary>The checks before booking, in their order, for a need and for an extra appointment of Emma.</summary>
        [Theory]
        [InlineData(false, nameof(Core.DomainModels.Person.RequiresConfirmation), "Helbredsskemaet skal bekræftes")]
        [InlineData(false, nameof(Core.DomainModels.Person.IsHealthSchemeTooOld), "Heldbredsskemaet for denne patient er udløbet")]
        [InlineData(false, nameof(Core.DomainModels.Person.IsConsentSet), "Du mangler at give samtykke")]
        [InlineData(true, nameof(Core.DomainModels.Person.RequiresConfirmation), "Helbredsskemaet skal bekræftes")]
        [InlineData(true, nameof(Core.DomainModels.Person.IsHealthSchemeTooOld), "Heldbredsskemaet for denne patient er udløbet")]
        [InlineData(true, nameof(Core.DomainModels.Person.IsConsentSet), "Du mangler at give samtykke")]
        public void APatientWhoseHealthSchemeOrConsentIsNotInOrderGetsItsMessageInsteadOfSlots(bool extra, string flag, string message)
        {
            using (var app = AppDriver.Start())
            {
                var emma = app.Server.State.Seed.Municipalities[1].Persons.Single(p => p.Id == 2002);
                // Each case makes one check fail: the flag is set true for RequiresConfirmation
                // and IsHealthSchemeTooOld and false for IsConsentSet. For example, flag
                // IsConsentSet gives SetValue(emma, false).
                typeof(Core.DomainModels.Person).GetProperty(flag).SetValue(emma, flag != nameof(emma.IsConsentSet));
                var appointmentsPage = LogInAndOpenAppointments(app);
                if (extra)
                {
                    var patients = OpenExtraPatients(app, appointmentsPage);
                    app.TapRow(patients, app.Rows(patients).Cast<EmergencyAppointmentPatientViewModel>().Single(p => p.Name == "Emma Hansen"));
                }
                else
                {
                    var needs = OpenNeeds(app, appointmentsPage);
                    // First rather than Single is enough here, since only the need's description
                    // matters to reach the check.
                    app.TapRow(app.Find<ListView>("needsListView"), needs.ViewModel.GroupedData.Result.SelectMany(g => g).First(n => n.Description == "Undersøgelse"));
                }

                Assert.StartsWith(message, app.WaitForDialog().Message);
                // The check stops the flow on the list page; no create page opens.
                Assert.IsType(extra ? typeof(EmergencyAppointmentPatientsPage) : typeof(AppointmentNeedsPage), app.CurrentPage);
            }
        }

        [Fact]
        public void OnA26BackendCreateOpensTheNeedsWithoutAChoiceAndBooksWithoutTheChecks()
        {
            using (var app = AppDriver.Start())
            {
                // This user belongs to a backend that opens the needs directly and does not run
                // the pre-booking checks.
                var page = LogInAndOpenAppointments(app, "Nordby Kommune", "1203901234", "Nordby2024", "NB4821");
                // Unlike OpenNeeds, there is no choice dialog to answer before the needs page.
                app.Tap(app.OnMainThread(() => page.ToolbarItems[0]));
                var needs = app.WaitForPage<AppointmentNeedsPage>();
                app.WaitUntil(() => needs.ViewModel.GroupedData.IsSuccessfullyCompleted, "the needs");
                OpenCreate(app, needs, "Undersøgelse");
                // ShownDialogs keeps every dialog since the app started, so an empty list means
                // none opened from login up to the create page.
                Assert.Empty(app.ShownDialogs);
            }
        }

        /// <summary>
        /// The defaults are the user the class summary names; other tests pass another user's
        /// login.
        /// </summary>
        private static AppointmentsPage LogInAndOpenAppointments(AppDriver app, string municipality = "Sydby Kommune", string cprNumber = "0505821234", string password = "Sydby2024", string activationCode = "SY7315")
        {
            app.LogInAsNewUser(municipality, cprNumber, password, activationCode);
            app.OpenFromMenu<AppointmentsPage>(AppResources.AppointmentsPage_Appointments_PageTitle);
            return WaitForAppointments(app);
        }

        /// <summary>Checks the message of the oldest open dialog and presses the button, by default the positive one.</summary>
        private static void AssertDialog(AppDriver app, string message, string button = null)
        {
            // WaitForDialog gives the oldest open dialog, so dialogs must be asserted in the order
            // they open.
            Assert.Equal(message, app.WaitForDialog().Message);
            app.Answer(button ?? AppResources.DialogService_PromptDialog_DefaultPositiveText);
        }

        private static AppointmentsPage WaitForAppointments(AppDriver app)
        {
            var page = app.WaitForPage<AppointmentsPage>();
            // The page can appear before its appointments arrive; rows read earlier would be empty
            // or stale.
            app.WaitUntil(() => page.ViewModel.Appointments.IsSuccessfullyCompleted, "the appointments");
            return page;
        }

        private static AppointmentViewModel[] Appointments(AppDriver app)
        {
            // The rows must all be AppointmentViewModel, or the cast throws.
            return app.Rows(app.Find<ListView>("appointmentsListView")).Cast<AppointmentViewModel>().ToArray();
        }

        private static AppointmentDetailsPage OpenDetails(AppDriver app, string patient)
        {
            // Single throws unless exactly one appointment row belongs to that patient.
            app.TapRow(app.Find<ListView>("appointmentsListView"), Appointments(app).Single(a => a.PatientName == patient));
            return app.WaitForPage<AppointmentDetailsPage>();
        }

        private static AppointmentNeedsPage OpenNeeds(AppDriver app, AppointmentsPage page)
        {
            // The first toolbar item opens a dialog that chooses between booking a need and an
            // extra appointment.
            app.Tap(app.OnMainThread(() => page.ToolbarItems[0]));
            app.Answer(AppResources.AppointmentsPage_Appointment_DialogButton);
            var needs = app.WaitForPage<AppointmentNeedsPage>();
            app.WaitUntil(() => needs.ViewModel.GroupedData.IsSuccessfullyCompleted, "the needs");
            return needs;
        }

        private static AppointmentCreatePage OpenCreate(AppDriver app, AppointmentNeedsPage needs, string description)
        {
            // Single throws unless exactly one need across all groups has that description.
            app.TapRow(app.Find<ListView>("needsListView"), needs.ViewModel.GroupedData.Result.SelectMany(g => g).Single(n => n.Description == description));
            return app.WaitForPage<AppointmentCreatePage>();
        }

        private static ListView OpenExtraPatients(AppDriver app, AppointmentsPage page)
        {
            app.Tap(app.OnMainThread(() => page.ToolbarItems[0]));
            app.Answer(AppResources.AppointmentsPage_ExtraAppointment_DialogButton);
            var patients = app.WaitForPage<EmergencyAppointmentPatientsPage>();
            // The page's view model is read through BindingContext; the list is returned only once
            // its patients have loaded.
            app.WaitUntil(() => ((EmergencyAppointmentPatientsViewModel)patients.BindingContext).Patients.IsSuccessfullyCompleted, "the patients");
            return app.Find<ListView>("patientsListView");
        }

        /// <summary>
        /// Checks the date picker ends at the backend's limit (Sydby: 90 days), picks a weekday a few days ahead and
        /// taps its first free slot, which the slot page shows in Danish time (the clinic opens at 08:00).
        /// </summary>
        private static AppointmentViewModel PickFirstSlot(AppDriver app, Func<NotifyTaskCompletion<System.Collections.Generic.List<AppointmentViewModel>>> slots)
        {
            var datePicker = app.Find<DatePicker>("datePicker");
            // The initial slot load has to finish before a date is picked, or its late result
            // could replace the picked date's slots.
            app.WaitUntil(() => slots().IsSuccessfullyCompleted, "the slots");
            Assert.Equal(DateTime.Today.AddDays(90), app.OnMainThread(() => datePicker.MaximumDate));

            var date = AWeekdayAhead();
            app.Pick(datePicker, date);
            app.WaitUntil(() => slots().IsSuccessfullyCompleted, "the slots");
            var slot = (AppointmentViewModel)app.Rows(app.Find<ListView>("appointmentListView")).First();
            // The clinic opens at 08:00, so a Thursday picked at 00:00 gives a first slot at 08:00
            // the same Thursday.
            Assert.Equal(date.AddHours(8), slot.Date);
            app.TapRow(app.Find<ListView>("appointmentListView"), slot);
            return slot;
        }

        /// <summary>A weekday a few days ahead.</summary>
        private static DateTime AWeekdayAhead()
        {
            // Three days ahead skips forward past weekends: from a Wednesday, Saturday moves to
            // Sunday and then to Monday, five days ahead.
            var date = DateTime.Today.AddDays(3);
            while (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                date = date.AddDays(1);
            }

            return date;
        }
    }
}
