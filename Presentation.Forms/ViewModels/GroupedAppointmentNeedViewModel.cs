/*
 * A list of need rows with a Name heading, one per patient group.
 */
using PropertyChanged;
using System.Collections.Generic;

namespace Presentation.Forms.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class GroupedAppointmentNeedViewModel : List<AppointmentNeedViewModel>
    {
        public string Name { get; set; }
    }
}
