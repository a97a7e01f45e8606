/*
 * Loads the current user's booking needs, maps them to row view models and groups them by patient
 * name for a grouped list. The constructor resolves its services from the XLabs container and
 * starts a load at once. The refresh command runs the same load, which replaces GroupedData with a
 * new task wrapper that the view binds to.
 */
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainServices;
using Presentation.Forms.Business;
using Xamarin.Forms;

namespace Presentation.Forms.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class AppointmentNeedsListViewModel : Refreshable, IViewModel
    {
        public AppointmentNeedsListViewModel()
        {
            UserSession = XLabs.Ioc.Resolver.Resolve<ITK2UserSession>();
            AppVersionSettings = XLabs.Ioc.Resolver.Resolve<IAppVersionSettings>();
            Repository = XLabs.Ioc.Resolver.Resolve<ITK2Repository>();
            // The constructor and the refresh command share InitializeData, so each refresh builds
            // a new wrapper instead of changing the old list.
            RefreshCommand = new Command(InitializeData);
            InitializeData();
        }

        public NotifyTaskCompletion<List<GroupedAppointmentNeedViewModel>> GroupedData { get; private set; }

        private ITK2UserSession UserSession { get; }
        private IAppVersionSettings AppVersionSettings { get; }
        private ITK2Repository Repository { get; }

        private void InitializeData()
        {
            // Wraps the load task without awaiting it here; the weaver's notification on this
            // property lets the view switch to the new wrapper.
            GroupedData = new NotifyTaskCompletion<List<GroupedAppointmentNeedViewModel>>(LoadGroupedData());
        }

        private async Task<List<GroupedAppointmentNeedViewModel>> LoadGroupedData()
        {
            // Grouping is by exact PatientName, so two patients with the same name share one
            // group. Groups follow the order in which each name first appears, and each group's
            // Name comes from its first item. For example, needs for A, B, A give group A with two
            // items, then group B.
            return MapToViewModel(await Repository.GetAppointmentBookingNeedsAsync(UserSession.UserId))
                .GroupBy(need => need.PatientName)
                .Select(group => group.ToList())
                .ToList()
                .Select(list =>
                {
                    var result = new GroupedAppointmentNeedViewModel { Name = list.First().PatientName };
                    result.AddRange(list);
                    return result;
                })
                .ToList();
        }

        private List<AppointmentNeedViewModel> MapToViewModel(IList<Core.DomainModels.BookingNeed> needs)
        {
            // The consent and confirmation flags are copied only when this settings flag is set.
            // Otherwise each row keeps its defaults: consent not set, health scheme too old, no
            // consent info and no confirmation required.
            if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove)
            {
                return needs.Select(need => new AppointmentNeedViewModel
                {
                    Id = need.Id,
                    NeedId = need.NeedId,
                    Description = need.Description,
                    PatientId = need.PatientId,
                    PatientName = need.PatientName,
                    ClinicName = need.ClinicName,
                    PersonelId = need.PersonelId,
                    PersonelName = need.PersonelName,
                    IsConsentSet = need.IsConsentSet,
                    ShowConsentInfoOnBookingConfirmation = need.ShowConsentInfoOnBookingConfirmation,
                    IsHealthSchemeTooOld = need.IsHealthSchemeTooOld,
                    RequiresConfirmation = need.RequiresConfirmation
                }).ToList();
            }
            else
            {
                return needs.Select(need => new AppointmentNeedViewModel
                {
                    Id = need.Id,
                    NeedId = need.NeedId,
                    Description = need.Description,
                    PatientId = need.PatientId,
                    PatientName = need.PatientName,
                    ClinicName = need.ClinicName,
                    PersonelId = need.PersonelId,
                    PersonelName = need.PersonelName
                }).ToList();
            }
        }
    }
}
