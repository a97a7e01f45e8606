using Android.App;
using Android.Content;
using Presentation.Forms.Serialization;
using Shared.Extensions;

namespace Presentation.Forms.Droid.DependencyServices
{
    /// <seealso cref="Presentation.Forms.DependencyServices.IStorageService" />
    public class StorageService : Presentation.Forms.DependencyServices.IStorageService
    {
        #region Constants

        /// <summary>
        /// Renaming this opens a different preferences file, so all previously saved values are
        /// lost.
        /// </summary>
        private const string SharedPreferencesFilename = "MobilePlatform";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageService"/> class.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public StorageService(IStringSerializer serializer)
        {
            serializer.ThrowIfParameterIsNull(nameof(serializer));

            Serializer = serializer;
            // The preferences are opened once here and reused by every call.
            Preferences = CreateSharedPreferencesFile();
        }

        #endregion

        #region Properties

        private IStringSerializer Serializer { get; }

        private ISharedPreferences Preferences { get; }

        #endregion

        #region Methods

        public void Clear()
        {
            // Commit writes synchronously before returning, so cleared values are gone even if the
            // app stops right after.
            Preferences.Edit().Clear().Commit();
        }

        /// <summary>
        /// Saves the object.
        /// </summary>
        /// <typeparam name="TObject">The type of the object.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SaveObject<TObject>(string key, TObject value)
        {
            // Every value is stored as a serialized string, so reading a key needs the same
            // serializer and a compatible type.
            var jsonObject = Serializer.Serialize(value);

            Preferences.Edit().PutString(key, jsonObject).Commit();
        }

        /// <summary>
        /// Loads the object.
        /// </summary>
        /// <typeparam name="TObject">The type of the object.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public TObject LoadObject<TObject>(string key)
        {
            // A missing key yields default(TObject), for example null for reference types or 0 for
            // int, without calling the serializer.
            return KeyExists(key) ?
                Serializer.Deserialize<TObject>(Preferences.GetString(key, null)) :
                default(TObject);
        }

        /// <summary>
        /// Loads the object.
        /// </summary>
        /// <typeparam name="TObject">The type of the object.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public TObject LoadObject<TObject>(string key, TObject defaultValue)
        {
            // The default value is used only when the key is missing. A stored key is always
            // deserialized, even if it holds an empty value.
            return KeyExists(key) ? Serializer.Deserialize<TObject>(Preferences.GetString(key, null)) : defaultValue;
        }

        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="key">The key.</param>
        public void DeleteObject(string key)
        {
            // The check skips the write when there is nothing to remove.
            if (KeyExists(key))
            {
                Preferences.Edit().Remove(key).Commit();
            }
        }

        /// <summary>
        /// Determines whether the key exists.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public bool KeyExists(string key)
        {
            return Preferences.Contains(key);
        }

        /// <summary>
        /// Creates the shared preferences file.
        /// </summary>
        /// <returns></returns>
        private static ISharedPreferences CreateSharedPreferencesFile()
        {
            // Private mode makes the file readable only by this app. The application context keeps
            // it independent of any activity.
            return Application.Context.ApplicationContext.GetSharedPreferences(SharedPreferencesFilename, FileCreationMode.Private);
        }

        #endregion
    }
}
