/*
 * Checks that a settings service JSON object deserializes into MunicipalityDto.
 */
using Newtonsoft.Json;
using Shared.ServiceModel.Settings;
using Xunit;

namespace BookTand.Tests
{
    public class MunicipalityDtoTests
    {
        [Fact]
        public void ReadsTheSettingsServiceFieldsAndHidesJournalWhenTheFieldIsAbsent()
        {
            // The JSON has no ShowJournalAndMessages field, so the property keeps its default of
            // false.
            var dto = JsonConvert.DeserializeObject<MunicipalityDto>(
                "{\"Id\":2,\"Name\":\"Vestby\",\"Url\":\"http://h/tk2/\",\"BrandColor\":\"#112233\",\"Tk2BackendVersion\":\"2.8\"}");

            Assert.Equal(2, dto.Id);
            Assert.Equal("Vestby", dto.Name);
            Assert.Equal("http://h/tk2/", dto.Url);
            Assert.Equal("#112233", dto.BrandColor);
            Assert.Equal("2.8", dto.Tk2BackendVersion);
            Assert.False(dto.ShowJournalAndMessages);
        }
    }
}
