/*
 * Pairs a municipality's settings with the activation code used at login.
 */
using Shared.ServiceModel.Settings;

namespace Presentation.Forms.Business.Model
{
    public class SettingsDto
    {
        public MunicipalityDto Municipality { get; set; }

        public string ActivationCode { get; set; }
    }
}
