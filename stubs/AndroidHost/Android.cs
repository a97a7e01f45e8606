// Stand-in for the Android API surface (Mono.Android) that the app calls; not Android itself.
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public class Context
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>The application's package: here the name of the assembly that holds its activities.</summary>
        public virtual string PackageName => ((Android.App.Application)Android.App.Application.Context).Package.GetName().Name;

        public Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();

        public Android.Content.Res.AssetManager Assets => new Android.Content.Res.AssetManager();

        /// <summary>Opens the preferences file of that name in the data folder; every mode keeps it to this app.</summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new AndroidHost.SharedPreferences(name);
        }

        /// <summary>The stand-in draws nothing, so a theme changes nothing.</summary>
        public virtual void SetTheme(int resid)
        {
        }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    /// <summary>Changes are kept until Commit applies them: Clear first, then the puts and removes.</summary>
    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor Clear();

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets. The stand-in draws nothing, so fonts are only named, never read.</summary>
    public class AssetManager
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        User = 2
    }

    /// <summary>No flag is used: 0 asks for the basic package info.</summary>
    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>The installed package is the app's assembly; its version is the assembly's informational version.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var package = ((Android.App.Application)Android.App.Application.Context).Package;
            if (package.GetName().Name != packageName)
            {
                throw new NameNotFoundException(packageName);
            }

            return new PackageInfo
            {
                VersionName = package.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? package.GetName().Version.ToString()
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }
    }

    /// <summary>The running application; its package is the assembly the launched activity lives in.</summary>
    public class Application : Android.Content.Context
    {
        internal Application(Assembly package)
        {
            Package = package;
        }

        public static Android.Content.Context Context { get; internal set; }

        internal Assembly Package { get; }
    }

    /// <summary>The host calls the lifecycle methods in Android's order: create, start, resume; pause, stop; restart.</summary>
    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnBackPressed()
        {
        }

        /// <summary>Passes the touch on to the view under it.</summary>
        public virtual bool DispatchTouchEvent(Android.Views.MotionEvent ev)
        {
            ev.Target();
            return true;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        internal void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>The app is one assembly here, so its resource ids are final: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Views
{
    /// <summary>A touch on the screen; Target is what the view under the finger does with it.</summary>
    public class MotionEvent
    {
        internal MotionEvent(Action target)
        {
            Target = target;
        }

        internal Action Target { get; }
    }

    public class View
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context)
        {
        }

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable
        }

        public Android.Graphics.Typeface Typeface { get; set; }

        public Java.Lang.ICharSequence TextFormatted { get; private set; }

        public string Text
        {
            get => TextFormatted?.ToString();
            set => TextFormatted = new Android.Text.SpannedText(value);
        }

        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            TextFormatted = text;
        }
    }
}

namespace Android.Graphics
{
    /// <summary>A font. The stand-in draws nothing, so the font file is not read.</summary>
    public class Typeface
    {
        private Typeface()
        {
        }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            return new Typeface();
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    /// <summary>Text whose markup is applied; the stand-in keeps the text and draws no styles.</summary>
    internal sealed class SpannedText : ISpanned
    {
        private readonly string text;

        internal SpannedText(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }

    public static class Html
    {
        /// <summary>Turns HTML into its text: line breaks for br, p and div, tags dropped, entities decoded.</summary>
        [Obsolete("deprecated")]
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return new SpannedText(System.Net.WebUtility.HtmlDecode(text).Trim());
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}
