/*
 * Generic key-based object store that can save, load with or without a default, delete, check for
 * a key, or clear everything.
 */
namespace Presentation.Forms.DependencyServices
{
	public interface IStorageService
	{
		void Clear();
		void SaveObject<TObject>(string key, TObject value);
		TObject LoadObject<TObject>(string key);
		TObject LoadObject<TObject>(string key, TObject defaultValue);
		void DeleteObject(string key);
		bool KeyExists(string key);
	}
}
