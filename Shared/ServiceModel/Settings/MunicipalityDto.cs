/*
 * Newtonsoft.Json data shape for one municipality's settings: identity, links, colours, images,
 * consent texts and a backend version.
 */
using Newtonsoft.Json;

namespace Shared.ServiceModel.Settings
{
    public class MunicipalityDto
    {
        /// <summary>
        /// Each JsonProperty pins the JSON key, so renaming a property does not change the expected
        /// wire format.
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Url")]
        public string Url { get; set; }

        [JsonProperty("RegisterUrl")]
        public string RegisterUrl { get; set; }

        [JsonProperty("MunicipalityCode")]
        public int MunicipalityCode { get; set; }

        /// <summary>
        /// Colours and images stay raw strings; no format is checked here.
        /// </summary>
        [JsonProperty("BrandColor")]
        public string BrandColor { get; set; }

        [JsonProperty("ButtonColor")]
        public string ButtonColor { get; set; }

        [JsonProperty("LogoBackgroundColor")]
        public string LogoBackgroundColor { get; set; }

        [JsonProperty("Logo")]
        public string Logo { get; set; }

        [JsonProperty("MunicipalityImage")]
        public string MunicipalityImage { get; set; }

        /// <summary>
        /// A missing key leaves this false.
        /// </summary>
        [JsonProperty("ShowJournalAndMessages")]
        public bool ShowJournalAndMessages { get; set; }

        [JsonProperty("ConsentMessageDanish")]
        public string ConsentMessageDanish { get; set; }

        [JsonProperty("ConsentMessageEnglish")]
        public string ConsentMessageEnglish { get; set; }

        /// <summary>
        /// Kept as a string, so no version parsing happens in this class.
        /// </summary>
        [JsonProperty("Tk2BackendVersion")]
        public string Tk2BackendVersion { get; set; }
    }
}
