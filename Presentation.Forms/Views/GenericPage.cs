/*
 * Builds a Xamarin.Forms page that creates its own T view model and makes it the page's binding
 * context.
 */
using Presentation.Forms.ViewModels;
using Xamarin.Forms;

namespace Presentation.Forms.Views
{
    public class GenericPage<T> : ContentPage where T : IViewModel, new()
    {
        private readonly T viewModel;

        public GenericPage()
        {
            viewModel = new T();
            // Page bindings resolve against the same instance that ViewModel returns.
            BindingContext = ViewModel;
        }

        public T ViewModel
        {
            get { return viewModel; }
        }
    }
}
