/*
 * Checks that UserSettingsStorage, given an in-memory IStorageService, files each saved settings
 * under keys suffixed with the municipality code and keeps one shared key for the logged-in
 * municipality, which the latest update overwrites. MemoryStorage records every write in a plain
 * dictionary so the test can read the exact keys back.
 */
using System.Collections.Generic;
using Presentation.Forms.Business;
using Presentation.Forms.Business.Model;
using Presentation.Forms.DependencyServices;
using Shared.ServiceModel.Settings;
using Xunit;

namespace BookTand.Tests
{
    public class UserSettingsStorageTests
    {
        [Fact]
        public void SettingsAreKeptPerMunicipalityBesideTheLoggedInCode()
        {
            var store = new MemoryStorage();
            var storage = new UserSettingsStorage(store);
            Assert.False(storage.HasValidUserSettings());

            storage.UpdateUserSettings(new SettingsDto { ActivationCode = "A1", Municipality = new MunicipalityDto { MunicipalityCode = 101, Name = "Første" } });
            storage.UpdateUserSettings(new SettingsDto { ActivationCode = "B2", Municipality = new MunicipalityDto { MunicipalityCode = 202, Name = "Anden" } });

            // The keys are compared in the dictionary's enumeration order; with nothing removed
            // that is the order of first writes, so the logged-in key is written once and then
            // overwritten rather than added again.
            Assert.Equal(new[] { "LoggedInMunicipalityCodeKey", "MunicipalityCodeStorageKey101", "ActivationCodeStorageKey101", "MunicipalityCodeStorageKey202", "ActivationCodeStorageKey202" }, store.Values.Keys);
            Assert.True(storage.HasValidUserSettings());
            Assert.Equal(202, storage.GetLoggedInMunicipalityCode());
            var first = storage.GetUserSettings(101);
            Assert.Equal("A1", first.ActivationCode);
            Assert.Equal("Første", first.Municipality.Name);
        }

        private class MemoryStorage : IStorageService
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
            public void Clear() => Values.Clear();
            public void SaveObject<TObject>(string key, TObject value) => Values[key] = value;
            public TObject LoadObject<TObject>(string key) => LoadObject(key, default(TObject));
            /// <summary>
            /// A missing key gives the default value; a stored value of another type fails the
            /// cast.
            /// </summary>
            public TObject LoadObject<TObject>(string key, TObject defaultValue) => Values.TryGetValue(key, out var value) ? (TObject)value : defaultValue;
            public void DeleteObject(string key) => Values.Remove(key);
            public bool KeyExists(string key) => Values.ContainsKey(key);
        }
    }
}
