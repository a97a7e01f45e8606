/*
 * Backs the municipality contact page: on load it checks the session's access flag and, only when
 * allowed, fills the logo path, the municipality's message text and the clinic list from the
 * settings storage and repositories. Services come from the XLabs resolver in the constructor, so
 * they must be registered before the view model is built. Two user actions leave the app: choosing
 * a clinic opens the platform map app at its address, and tapping the message opens the first web
 * link found in its text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.DomainModels;
using Core.DomainServices;
using Microsoft.AppCenter.Analytics;
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using XLabs.Ioc;
using Device = Xamarin.Forms.Device;

namespace Presentation.Forms.ViewModels
{
    public class ContactViewModel : ViewModelBase
    {
        public ContactViewModel(IExceptionHandler exceptionHandler) : base(exceptionHandler)
        {
            SettingsRepository = Resolver.Resolve<ISettingsRepository>();
            TK2Repository = Resolver.Resolve<ITK2Repository>();
            UserSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();
            UserSession = Resolver.Resolve<ITK2UserSession>();

            LinkTappedCommand = new Command(LinkTapped);
        }

        public Command LinkTappedCommand { get; }

        private bool hasPageAccess;
        public bool HasPageAccess
        {
            get => hasPageAccess;
            set
            {
                // Skips unchanged values, so bindings are only notified on a real change.
                if (hasPageAccess == value) { return; }

                Set(ref hasPageAccess, value);
                RaisePropertyChanged(nameof(HasPageAccess));
            }
        }

        private string messageFromMunicipality;
        public string MessageFromMunicipality
        {
            get => messageFromMunicipality;
            private set
            {
                if (string.Equals(messageFromMunicipality, value, StringComparison.Ordinal)) { return; }

                Set(ref messageFromMunicipality, value);
                RaisePropertyChanged(nameof(MessageFromMunicipality));
            }
        }

        private IList<Clinic> clinics;
        public IList<Clinic> Clinics
        {
            get => clinics;
            private set
            {
                // Static Equals copes with null on either side, so the first load from a null list
                // counts as a change.
                if (Equals(Clinics, value)) { return; }

                Set(ref clinics, value);
                RaisePropertyChanged(nameof(Clinics));
            }
        }

        private Clinic selectedClinic;
        public Clinic SelectedClinic
        {
            get => selectedClinic;
            set
            {
                if (Equals(selectedClinic, value)) { return; }

                // Picking a clinic opens maps as a side effect, so choosing the same clinic twice
                // opens nothing the second time, and clearing the selection opens nothing.
                if (Set(ref selectedClinic, value) && value != null)
                {
                    OpenMapsOnAddress(value);
                }

                RaisePropertyChanged(nameof(SelectedClinic));
            }
        }

        private string municipalityImage;
        public string MunicipalityImage
        {
            get => municipalityImage;
            private set
            {
                if (string.Equals(municipalityImage, value, StringComparison.Ordinal)) { return; }

                // Assigns the field directly instead of going through Set, so only the explicit
                // notification below is raised.
                municipalityImage = value;
                RaisePropertyChanged(nameof(MunicipalityImage));
            }
        }

        private ISettingsRepository SettingsRepository { get; }

        private ITK2Repository TK2Repository { get; }

        private IUserSettingsStorage UserSettingsStorage { get; }

        private ITK2UserSession UserSession { get; }

        protected override async Task OnLoadAsync()
        {
            // Base loading runs first so its work is complete before the access check.
            await base.OnLoadAsync();

            // The flag is set before any data is fetched; without access nothing is loaded and the
            // other properties keep whatever values they already had.
            HasPageAccess = UserSession.ShowContactPage;

            if (HasPageAccess)
            {
                int municipalityCode = UserSettingsStorage.GetLoggedInMunicipalityCode();
                // The settings hold only the logo's file name, which is turned into a local
                // temporary file path that the image binding can show.
                string logoFileName = UserSettingsStorage.GetUserSettings(municipalityCode).Municipality.MunicipalityImage;
                MunicipalityImage = await SettingsRepository.GetTempFilePathForFileAsync(logoFileName);
                // The calls are awaited one after another, so the message and clinics appear only
                // after the logo path has been resolved.
                MessageFromMunicipality = await TK2Repository.GetContactTextAsync();
                Clinics = await TK2Repository.GetContactClinicsAsync();
            }
        }

        private void OpenMapsOnAddress(Clinic clinic)
        {
            // Only iOS and Android open a map; on any other platform selecting a clinic does
            // nothing.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // UrlEncode keeps spaces and commas in the address inside the query, e.g.
                    // "Main St 1" becomes "Main+St+1".
                    Launcher.OpenAsync(new Uri($"http://maps.apple.com/?q={WebUtility.UrlEncode(clinic.Address)}"));
                    break;
                case Device.Android:
                    Launcher.OpenAsync(new Uri($"geo:0,0?q={WebUtility.UrlEncode(clinic.Address)}"));
                    break;
            }
        }

        private void LinkTapped()
        {
            // The link is taken from the same text that is shown as the message, so the tap
            // follows whatever URL that text contains.
            OpenLink(MessageFromMunicipality);
        }

        private void OpenLink(string html)
        {
            try
            {
                // The character list contains "&amp;" literally, which suits a message held as
                // HTML-encoded text.
                Regex httpRegex = new Regex(@"http://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&amp;\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?", RegexOptions.IgnoreCase);

                MatchCollection matches = httpRegex.Matches(html);

                if(matches.Count == 0)
                {
                    Regex httpsRegex = new Regex(@"https://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&amp;\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?", RegexOptions.IgnoreCase);

                    matches = httpsRegex.Matches(html);

                    // When neither pattern matches, matches[0] throws and the empty catch below
                    // swallows it, so the tap has no effect.
                    Launcher.OpenAsync(new Uri(matches[0].Value));
                }
                else
                {
                    // Only the first match is used; any further links in the message are ignored.
                    Launcher.OpenAsync(new Uri(matches[0].Value));
                }
            }
            catch(Exception)
            {
            }
            
        }
    }
}
