using System.Collections.Generic;
using System.Collections.ObjectModel;
using PropertyChanged;
using Core.DomainModels;

namespace Presentation.Forms.ViewModels
{
  /// <summary>
  /// Fody adds INotifyPropertyChanged at build time and raises PropertyChanged from the setters, so
  /// plain auto-properties are enough to update the screen.
  /// </summary>
  [AddINotifyPropertyChangedInterface]
  public class PersonViewModel : IViewModel
  {
    public string Name { get; set; }
    public string Id { get; set; }
    public string GivenNames { get; set; }
    public string SurName { get; set; }
    /// <summary>
    /// Fody also raises this when GivenNames or SurName change. A null part counts as empty, so
    /// only "Anna" gives "Anna " and both null give a single space.
    /// </summary>
    public string FullName => GivenNames + " " + SurName;
    public string Telephone { get; set; }
    public string Mobile { get; set; }
    public bool MobileNumberValidated { get; set; }
    public string MobileNumberValidationCode { get; set; }
    public string Email { get; set; }
    public bool NotifyByEmailWhenTimeChanged { get; set; }
    public bool NotifyByEmailWhenNewReminder { get; set; }
    public bool NotifyBySMSWhenTimeChanged { get; set; }
    public bool NotifyBySMSWhenNewReminder { get; set; }
    public bool NotifyByDigitalPost { get; set; }
    public bool NotifyByNemSMS { get; set; }
    public EmailChoice EmailChoice { get; set; }
    public bool HasDigitalMail { get; set; }
    /// <summary>
    /// Indstilling til om borgeren kan booke på hjemmesiden
    /// </summary>
    public bool BorgerBookingAccess { get; set; }
    /// <summary>
    /// KlinikId hvis der er valgt i brugerens indstillinger
    /// </summary>
    public int DefaultClinicId { get; set; }
    /// <summary>
    /// Klinik navn hvis der er valgt i brugerens indstillinger
    /// </summary>
    public string DefaultClinicName { get; set; }
    /// <summary>
    /// Klinik adresse hvis der er valgt i brugerens indstillinger
    /// </summary>
    public string DefaultClinicAddress { get; set; }
    /// <summary>
    /// Katalog id hvis der er valgt i brugerens indstillinger
    /// </summary>
    public int DefaultPersonelId { get; set; }
    /// <summary>
    /// Katalog navn hvis der er valgt i brugerens indstillinger
    /// </summary>
    public string DefaultPersonelName { get; set; }
    /// <summary>
    /// Er der givet forældresamtykke eller tilladelse for barnet (Hvis der er rettigheder for dette barn)
    /// </summary>
    public GenereltSamtykkeValgMuligheder ConsentForParentChildRelation { get; set; }
    public int FamilierelationId { get; set; }

    /// <summary>
    /// Starts as an empty dictionary rather than null, so the options can be read before any are
    /// loaded.
    /// </summary>
    private Dictionary<GenereltSamtykkeValgMuligheder, string> _consentOptions = new Dictionary<GenereltSamtykkeValgMuligheder, string>();
    public Dictionary<GenereltSamtykkeValgMuligheder, string> ConsentOptions
    {
      get { return _consentOptions; }
      // Dictionary equality is by reference, so filling the same instance again counts as no
      // change. Assign a new dictionary to replace the options.
      set { if (Equals(ConsentOptions, value)) return;_consentOptions = value; }
    }
    public bool HasConsentOptions { get; set; }

    public ObservableCollection<ConsentOptionViewModel> ConsentOptionsViewModels { get; set; }
    public ConsentOptionViewModel SelectedConsentOptionsViewModel { get; set; }

    /// <summary>
    /// Starts true, so consent counts as set until something clears it.
    /// </summary>
    private bool _isConsentSet = true;
    public bool IsConsentSet
    {
      get { return _isConsentSet; }
      set { if (value == _isConsentSet) return;_isConsentSet = value; }
    }
    public bool IsHealthSchemeTooOld { get; set; }
    /// <summary>
    /// Kan borgeren blive bekendt at brugeren havde samtykke til at svare på borgerens vegne.
    /// </summary>
    public bool PresentConsentRules { get; set; }
    /// <summary>
    /// Kræver sundhedsscreeningssvar efter svar i viewet med anden besked
    /// Visse sundhedsscreeninger kræver at borgeren giver svar på noten
    /// </summary>
    public bool RequiresNoteWhenYes { get; set; }

    private HealthSchemeViewModel _healthSchemeViewModel;
    /// <summary>
    /// IsConfirmationVisible reads this without a null check, so it must be set before that
    /// property is read.
    /// </summary>
    public HealthSchemeViewModel HealthSchemeViewModel
    {
      get { return _healthSchemeViewModel; }
      set
      {
        if (Equals(_healthSchemeViewModel, value)) return;
        _healthSchemeViewModel = value;
      }
    }

    /// <summary>
    /// Null until assigned. The same reference check as ConsentOptions applies here.
    /// </summary>
    private IList<HealthSchemeQuestionViewModel> _healthSchemeQuestions;
    public IList<HealthSchemeQuestionViewModel> HealthSchemeQuestions
    {
      get { return _healthSchemeQuestions; }
      set
      {
        if (Equals(HealthSchemeQuestions, value)) return;
        _healthSchemeQuestions = value;
      }
    }

    /// <summary>Viser om der skal vises bekræft sundhedsskemadialog pga beskrivelse for sundhedsscreening</summary>
    public bool IsConfirmationVisible => HealthSchemeViewModel.RequiresConfirmation && !ConfirmationGiven;
    /// <summary>Om sundhedsscreeningen skal bekræftes</summary>
    public bool RequiresConfirmation { get; set; }

    private bool _confirmationGiven;
    /// <summary>
    /// IsConfirmationVisible is true only while the scheme requires confirmation and this is false.
    /// Fody re-raises it when this or HealthSchemeViewModel is set, but not when the scheme changes
    /// its own RequiresConfirmation.
    /// </summary>
    public bool ConfirmationGiven
    {
      get { return _confirmationGiven; }
      set
      {
        if (_confirmationGiven == value) return;
        _confirmationGiven = value;
      }
    }

    /// <summary>Kræver sundhedsscreeningssvar efter svar i viewet med læge eller klinikkens navn</summary>
    public bool RequiresDoctorsName { get; set; }

    private IList<PersonFamilyRelation> _personsWithCustody;
    /// <summary>
    /// Null until assigned. Putting the same list back after editing it counts as no change.
    /// </summary>
    public IList<PersonFamilyRelation> PersonsWithCustody
    {
      get { return _personsWithCustody; }
      set
      {
        if (Equals(PersonsWithCustody, value)) return;
        _personsWithCustody = value;
      }
    }
    /// <summary>Personen skal have mulighed for at vælge aspærring. Personer over 15 skal have muligheden fremfor forældre med forældrerettigheder</summary>
    public bool IsPersonAge15OrAbove { get; set; }
    /// <summary>Viser umulighed for at aspærre for visse personer</summary>
    public bool IsAccessControlVisible { get; set; }
    /// <summary>Vil personen have aspærring</summary>
    public bool AddressProtection { get; set; }
    public bool NotificationIgnoreAddressProtection { get; set; }
  }
}
