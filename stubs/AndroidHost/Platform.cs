// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android): the Forms activity,
// the label and button renderers, and what the platform does with the pages it shows: appearing and
// disappearing, dialogs, renderers for the labels and buttons of the pages that appear.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Starts the app on its first start, and puts it to sleep and resumes it as it leaves and comes back.</summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            FormsPlatform.Load(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                Application.Current.SendStart();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            Application.Current.SendResume();
        }

        protected override void OnStop()
        {
            base.OnStop();
            Application.Current.SendSleep();
        }
    }

    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>Keeps a native control for a Forms view and hears the view's property changes.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer() : base(Forms.Context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    /// <summary>Shows the label's text in a TextView.</summary>
    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.TextView(Context));
            }

            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>Shows the button's text in a TextView.</summary>
    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.TextView(Context));
            }

            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>
    /// What the platform does with the pages on screen: the main page, the modal pages above it, and inside
    /// them the current page of a navigation or tabbed page and both pages of a flyout page. Pages that come
    /// on screen appear, pages that leave it disappear; every page the app shows is platform-enabled, so its
    /// dialogs reach the host.
    /// </summary>
    internal static class FormsPlatform
    {
        private static readonly object DialogSubscriber = new object();
        private static readonly ConditionalWeakTable<Page, object> Attached = new ConditionalWeakTable<Page, object>();
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        private static readonly HashSet<Page> Visible = new HashSet<Page>();

        internal static void SubscribeToDialogs()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(DialogSubscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(DialogSubscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(DialogSubscriber, Page.AlertSignalName, (page, arguments) =>
                Host.Open(new Dialog(page, arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel }.Where(b => b != null).ToList(),
                    button => arguments.SetResult(button == arguments.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(DialogSubscriber, Page.ActionSheetSignalName, (page, arguments) =>
                Host.Open(new Dialog(page, arguments.Title, null, arguments.Buttons.Concat(new[] { arguments.Destruction, arguments.Cancel }).Where(b => b != null).ToList(),
                    button => arguments.SetResult(button))));
        }

        internal static void Load(Application application)
        {
            Visible.Clear();
            application.PageAppearing += OnPageAppearing;
            application.PageDisappearing += OnPageDisappearing;
            application.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    application.MainPage?.SendDisappearing();
                }
            };
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(application.MainPage);
                }
            };
            application.ModalPushing += (sender, e) => TopPage(application).SendDisappearing();
            application.ModalPushed += (sender, e) => Show(e.Modal);
            application.ModalPopping += (sender, e) => e.Modal.SendDisappearing();
            application.ModalPopped += (sender, e) => Show(TopPage(application));
            Show(application.MainPage);
        }

        private static Page TopPage(Application application)
        {
            return application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
        }

        private static void Show(Page page)
        {
            if (page != null)
            {
                Attach(page);
                page.SendAppearing();
            }
        }

        /// <summary>Enables the page and the pages inside it, now and as they are added, and follows the page it shows.</summary>
        private static void Attach(Page page)
        {
            if (Attached.TryGetValue(page, out _))
            {
                return;
            }

            Attached.Add(page, null);
            page.IsPlatformEnabled = true;
            page.ChildAdded += (sender, e) =>
            {
                if (e.Element is Page child)
                {
                    Attach(child);
                }
            };
            page.PropertyChanging += (sender, e) =>
            {
                if (Visible.Contains(page))
                {
                    ShownPage(page, e.PropertyName)?.SendDisappearing();
                }
            };
            page.PropertyChanged += (sender, e) =>
            {
                var shown = ShownPage(page, e.PropertyName);
                if (shown != null)
                {
                    Attach(shown);
                    if (Visible.Contains(page))
                    {
                        shown.SendAppearing();
                    }
                }
            };
            foreach (var child in page.LogicalChildren.OfType<Page>())
            {
                Attach(child);
            }
        }

        /// <summary>The page a container shows through the property of that name, if it is one.</summary>
        private static Page ShownPage(Page container, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(NavigationPage.CurrentPage):
                    return (container as NavigationPage)?.CurrentPage ?? (container as TabbedPage)?.CurrentPage;
                case nameof(FlyoutPage.Detail):
                    return (container as FlyoutPage)?.Detail;
                case nameof(FlyoutPage.Flyout):
                    return (container as FlyoutPage)?.Flyout;
                default:
                    return null;
            }
        }

        /// <summary>Navigation and tabbed pages pass appearing on to their current page themselves; a flyout page does not.</summary>
        private static void OnPageAppearing(object sender, Page page)
        {
            Visible.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                Show(flyoutPage.Flyout);
                Show(flyoutPage.Detail);
            }
            else if (!(page is IPageContainer<Page>))
            {
                Draw(page);
            }

            Host.RaisePageAppeared(page);
        }

        private static void OnPageDisappearing(object sender, Page page)
        {
            Visible.Remove(page);
            if (page is FlyoutPage flyoutPage)
            {
                flyoutPage.Flyout?.SendDisappearing();
                flyoutPage.Detail?.SendDisappearing();
            }
        }

        /// <summary>
        /// Draws the page as the device does with each frame: every view on it, list headers and rows
        /// included, has a native view (it is platform-enabled) and its renderer where one is registered, and
        /// then the page is laid out on the screen, and each list's header and rows across its width, so that
        /// the renderers hear the views' bounds change.
        /// </summary>
        internal static void Draw(Page page)
        {
            var width = Device.Info.ScaledScreenSize.Width;
            var laidOut = new List<(VisualElement Element, Rectangle Bounds)> { (page, new Rectangle(Point.Zero, Device.Info.ScaledScreenSize)) };
            for (var i = 0; i < laidOut.Count; i++)
            {
                foreach (var element in new[] { laidOut[i].Element }.Concat(laidOut[i].Element.Descendants()).OfType<VisualElement>())
                {
                    element.IsPlatformEnabled = true;
                    CreateRenderer(element);
                    if (element is ListView list)
                    {
                        var views = new[] { list.Header as View }.Concat(Host.Rows(list).Select(row => (row.Cell as ViewCell)?.View)).Where(view => view != null);
                        laidOut.AddRange(views.Select(view => ((VisualElement)view, new Rectangle(0, 0, width, view.Measure(width, double.PositiveInfinity).Request.Height))));
                    }
                }
            }

            foreach (var (element, bounds) in laidOut)
            {
                element.Layout(bounds);
            }
        }

        /// <summary>The text the label's renderer shows; the label's own text while it has none.</summary>
        internal static string Shown(Label label)
        {
            return Renderers.TryGetValue(label, out var renderer) && renderer is LabelRenderer labelRenderer ? labelRenderer.Control.Text : label.Text;
        }

        private static void CreateRenderer(VisualElement element)
        {
            if (!Renderers.TryGetValue(element, out _)
                && Registrar.Registered.GetHandlerTypeForObject(element) is System.Type type
                && typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                var renderer = (IVisualElementRenderer)System.Activator.CreateInstance(type);
                Renderers.Add(element, renderer);
                renderer.SetElement(element);
            }
        }
    }
}
