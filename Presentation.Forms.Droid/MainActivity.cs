/*
 * Starts the Xamarin.Forms app on Android and hosts it for its whole life. OnCreate registers this
 * activity with the plugins, hooks unhandled exceptions, starts the libraries and Forms, then
 * builds, initializes and loads App. Last, it resolves an IActivityHandler from the container.
 * Every touch is reported to that handler before normal dispatch, and permission results are
 * passed on to the permissions plugin.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using Plugin.Fingerprint;
using Plugin.Permissions;
using Presentation.Forms.Components;
using XLabs.Ioc;
using Xamarin.Forms;
using Android.Runtime;

namespace Presentation.Forms.Droid
{
	[Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Label = "BookTand", Icon = "@drawable/icon", MainLauncher = true, ScreenOrientation = ScreenOrientation.User, Theme = "@style/Theme.Splash")]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		private const string HockeyAppAppIdentifier = "YOUR_HOCKEYAPP_APP_ID";
		private IActivityHandler ActivityHandler { get; set; }

        /// <summary>
        /// The empty override swallows the hardware back button, so it never closes or navigates
        /// away from this activity.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        public override bool DispatchTouchEvent(Android.Views.MotionEvent ev)
        {
            // The handler is resolved only at the end of OnCreate, so touches that arrive earlier
            // are not reported.
            ActivityHandler?.AppTouched();
            return base.DispatchTouchEvent(ev);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Forwarding lets the permissions plugin complete the request it started.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

		protected override void OnCreate(Bundle bundle)
        {
            // Set current activity.
            CrossCurrentActivity.Current.Activity = this;

            // Both resources must be set before base.OnCreate, which uses them to inflate the tab
            // bar and toolbar.
            TabLayoutResource = Resource.Layout.TabLayout;
            ToolbarResource = Resource.Layout.Toolbar;

            // Setup Exception Handler
            AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;

            // Replaces the splash theme from the attribute before base.OnCreate builds the views.
            SetTheme(Resource.Style.MainTheme);
			base.OnCreate(bundle);

            CrossFingerprint.SetCurrentActivityResolver(() => CrossCurrentActivity.Current.Activity);

            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Plugin.InputKit.Platforms.Droid.Config.Init(this, bundle);

            // Forms must be initialized before App is constructed.
            Xamarin.Forms.Forms.Init(this, bundle);
            var app = new App(new Setup());
            app.Initialize();

			LoadApplication(app);

			ActivityHandler = Resolver.Resolve<IActivityHandler>();
		}

		private static void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
		{
			var globalExceptionHandler = Resolver.Resolve<Presentation.Forms.DependencyServices.IGlobalExceptionHandler>();
			// The cast uses "as", so a thrown object that is not an Exception arrives as null.
			globalExceptionHandler.HandleGlobalTerminatingException(eventArgs.ExceptionObject as Exception);
		}
	}
}
