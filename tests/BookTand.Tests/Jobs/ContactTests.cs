/*
 * Tests of the contact page compare what the page shows with the municipality data held by the
 * fake server in app.Server.State. Each test registers a user and opens the page from the menu
 * with OpenContactPage, which waits until the view model reports it has loaded. Some tests edit
 * the seed before logging in, so the page shows the edited text or access level. Taps are checked
 * through the URIs that Host records as opened.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using BookTand.Tests.Harness;
using Core.DomainModels;
using Presentation.Forms.Resources;
using Presentation.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace BookTand.Tests.Jobs
{
    public class ContactTests
    {
        [Fact]
        public void TheContactPageShowsTheMunicipalityAndOpensTheLinkOfItsMessageAndTheAddressOfAClinic()
        {
            using (var app = AppDriver.Start())
            {
                var sydby = app.Server.State.Seed.Municipalities.Single(m => m.Name == "Sydby Kommune");
                var clinics = OpenContactPage(app, "0505821234", "Sydby2024", "SY7315");

                var image = (FileImageSource)app.Find<Image>().Source;
                // The shown logo must be byte-identical to the seed image in the test output's
                // images folder.
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "images", sydby.MunicipalityImage)), File.ReadAllBytes(image.File));
                Assert.Equal(sydby.ContactText, Message(app, clinics).Text);
                // Rows must match the seed's clinics in the same order, compared by name, address
                // and telephone.
                Assert.Equal(sydby.Clinics.Select(c => (c.Name, c.Address, c.Telephone)), app.Rows(clinics).Cast<Clinic>().Select(c => (c.Name, c.Address, c.Telephone)));

                app.Tap(Message(app, clinics));
                Assert.Equal("https://sydby.example/tandpleje", Host.OpenedUris.Last().AbsoluteUri);
                // Tapping the second clinic opens a geo: URI with its location as the query.
                app.TapRow(clinics, app.Rows(clinics)[1]);
                Assert.Equal("geo:0,0?q=Parkall%C3%A9+3%2C+6000+Sydby", Host.OpenedUris.Last().AbsoluteUri);

                // The list clearing its selection opens nothing.
                var opened = Host.OpenedUris.Count;
                // Resetting the selection in code must not count as a tap on a clinic.
                app.OnMainThread(() => clinics.SelectedItem = null);
                Assert.Equal(opened, Host.OpenedUris.Count);
            }
        }

        /// <summary>
        /// The first case puts an https link before an http link and expects the http one; the
        /// second has no link, so nothing opens and SingleOrDefault yields null.
        /// </summary>
        [Theory]
        [InlineData("Læs mere på https://sydby.example/tandpleje eller http://sydby.example/klinikker om klinikkerne", "http://sydby.example/klinikker")]
        [InlineData("Ring til os på 75 11 22 33.", null)]
        public void TappingTheMessageOpensItsFirstHttpLinkElseItsFirstHttpsLink(string message, string opened)
        {
            using (var app = AppDriver.Start())
            {
                app.Server.State.Seed.Municipalities.Single(m => m.Name == "Sydby Kommune").ContactText = message;
                var clinics = OpenContactPage(app, "0505821234", "Sydby2024", "SY7315");
                var openedBefore = Host.OpenedUris.Count;

                app.Tap(Message(app, clinics));

                Assert.Equal(opened, Host.OpenedUris.Skip(openedBefore).SingleOrDefault()?.OriginalString);
            }
        }

        [Fact]
        public void WithoutAccessThePageShowsTheNoAccessTextInstead()
        {
            using (var app = AppDriver.Start())
            {
                // Access is removed in the seed before login, so the app receives AccessLevel.None
                // for this user.
                app.Server.State.Seed.Municipalities.Single(m => m.Name == "Sydby Kommune").Users.Single(u => u.CprNumber == "1709891234").AccessFlags = AccessLevel.None;
                var clinics = OpenContactPage(app, "1709891234", "Sydby2024", "SY9902");

                Assert.True(app.Find<Label>(l => l.Text == AppResources.Common_AccessLevel_MessageText).IsVisible);
                Assert.Empty(app.Rows(clinics));
            }
        }

        private static ListView OpenContactPage(AppDriver app, string cprNumber, string password, string activationCode)
        {
            app.LogInAsNewUser("Sydby Kommune", cprNumber, password, activationCode);
            var page = app.OpenFromMenu<ContactPage>("Kontakt");
            // Waits for IsLoaded so the rows and header are filled before any assertion.
            app.WaitUntil(() => page.ViewModel.IsLoaded, "the contact page's content");
            return app.Find<ListView>();
        }

        private static Label Message(AppDriver app, ListView clinics)
        {
            // The message is the only Label inside the clinic list's header.
            return app.OnMainThread(() => ((View)clinics.Header).Descendants().OfType<Label>().Single());
        }
    }
}
