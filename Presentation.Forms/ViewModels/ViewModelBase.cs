/*
 * Base for page view models. It runs the page lifecycle: LoadAsync, UnloadAsync and ReappearAsync
 * call overridable hooks inside the exception handler. Load and reappear also hold a loading scope
 * while their hook runs. Subclasses override the hooks, and the page calls the public methods.
 */
using System;
using System.Threading.Tasks;
using Presentation.Forms.Components;
using Presentation.Forms.DependencyServices;
using PropertyChanged;
using Shared.Extensions;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class ViewModelBase : ObservableObject
    {
        #region Constructors

        /// <summary>
        /// A null exception handler is rejected here, so every later Wrap call can rely on having
        /// one.
        /// </summary>
        public ViewModelBase(IExceptionHandler exceptionHandler)
        {
            exceptionHandler.ThrowIfParameterIsNull(nameof(exceptionHandler));

            ExceptionHandler = exceptionHandler;
            LoadingManager = new LoadingManager();
        }

        #endregion

        #region Properties

        public string PageTitle
        {
            get => pageTitle;
            protected set
            {
                // Compares ordinally, so a title that differs only in case still counts as a
                // change.
                if (string.Equals(pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                Set(ref pageTitle, value);
                RaisePropertyChanged();
            }
        }

        public bool IsLoaded
        {
            get => isLoaded;
            private set
            {
                if (isLoaded == value)
                {
                    return;
                }

                Set(ref isLoaded, value);
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Fields

        private string pageTitle;
        private bool isLoaded;

        #endregion

        #region Services

        public ILoadingManager LoadingManager { get; }

        protected IExceptionHandler ExceptionHandler { get; }

        #endregion

        #region Methods

        public async Task LoadAsync()
        {
            // IsLoaded becomes true only when OnLoadAsync finishes without throwing; the loading
            // scope closes first. After an error that the handler catches, IsLoaded stays false.
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    await OnLoadAsync();

                }

                IsLoaded = true;
            });
        }

        public async Task UnloadAsync()
        {
            // Unloading uses the catch-all wrapper and no loading scope, so a failing
            // OnUnloadAsync cannot interrupt the page being torn down.
            await ExceptionHandler.WrapWithCatchAllAsync(async () =>
            {
                await OnUnloadAsync();
            });
        }

        public async Task ReappearAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    await OnReappearAsync();
                }
            });
        }

        /// <summary>
        /// Each default hook returns a completed task, so subclasses override only the hooks they
        /// need.
        /// </summary>
        protected virtual Task OnLoadAsync()
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnUnloadAsync()
        {
            return Task.FromResult(0);
        }

        protected virtual Task OnReappearAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The default accepts every input; subclasses override it to add their own checks.
        /// </summary>
        protected virtual Task<bool> ValidateAsync()
        {
            return Task.FromResult(true);
        }

        #endregion
    }
}
