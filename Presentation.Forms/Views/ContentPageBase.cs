/*
 * Base page that binds a view model as its BindingContext and drives that view model through the
 * page lifecycle. On appearing it subscribes to the view model's loading events, copies the page
 * title if none is set, and then either loads or reappears the view model; on disappearing it
 * clears the title, unloads the view model and unsubscribes. While the loading manager reports
 * loading, the page is disabled, and if its content is a Grid, a translucent overlay with a
 * spinner is laid over it until completion. Style lookup and both lifecycle handlers run inside
 * the exception handler's catch-all wrappers.
 */
using System;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using Shared.Extensions;
using Xamarin.Forms;

namespace Presentation.Forms.Views
{
    public abstract class ContentPageBase : Xamarin.Forms.ContentPage
    {
        #region [===== CONSTRUCTORS =====]

        /// <summary>
        /// Both arguments are null-checked before being stored.
        /// </summary>
        public ContentPageBase(ViewModelBase viewModel, IExceptionHandler exceptionHandler)
        {
            // Parameters
            viewModel.ThrowIfParameterIsNull(nameof(viewModel));
            ViewModel = viewModel;
            exceptionHandler.ThrowIfParameterIsNull(nameof(exceptionHandler));
            ExceptionHandler = exceptionHandler;

            // The resource lookup and cast are wrapped so a failing lookup goes to the exception
            // handler instead of aborting construction.
            ExceptionHandler.WrapWithCatchAll(() =>
            {
                // Style
                Style = (Style)Xamarin.Forms.Application.Current.Resources["ContentPageStyle"];
            });

            // Defaults
            ClearNavigationHistory = false;
            // Defaults go through the protected setters, so derived constructors, which run
            // afterwards, can override them.
            ShowNavigationBar = true;
            ReloadViewModelOnReappearing = false;
        }

        #endregion

        #region [===== PROPERTIES =====]

        public ViewModelBase ViewModel
        {
            // There is no backing field; the value is read back from BindingContext, so it is null
            // whenever the context is not a ViewModelBase.
            get => BindingContext as ViewModelBase;

            private set
            {
                // Assigning the same instance changes nothing and raises no PropertyChanged.
                if (Equals(ViewModel, value)) return;

                BindingContext = value;
                OnPropertyChanged();
            }
        }

        #region ClearNavigationHistory

        private bool _isClearNavigationHistory;

        public bool ClearNavigationHistory
        {
            get => _isClearNavigationHistory;

            protected set
            {
                // Like the other flag setters, this raises PropertyChanged only on an actual
                // change.
                if (_isClearNavigationHistory == value) return;

                _isClearNavigationHistory = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region ShowNavigationBar

        private bool _isShowNavigationBar;

        public bool ShowNavigationBar
        {
            get => _isShowNavigationBar;

            protected set
            {
                if (_isShowNavigationBar == value) return;

                _isShowNavigationBar = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region ReloadViewModelOnReappearing

        private bool _isReloadViewModelOnReappearing;

        /// <summary>
        /// When true, every appearance calls LoadAsync, even after the view model is loaded.
        /// </summary>
        public bool ReloadViewModelOnReappearing
        {
            get => _isReloadViewModelOnReappearing;

            protected set
            {
                if (_isReloadViewModelOnReappearing == value) return;

                _isReloadViewModelOnReappearing = value;
                OnPropertyChanged();
            }
        }

        #endregion

        protected IExceptionHandler ExceptionHandler { get; }

        #endregion

        // ===========================================================

        #region [===== METHODS : Events =====]

        protected override async void OnAppearing()
        {
            // An async void override cannot pass exceptions to a caller, so they are left to the
            // wrapper.
            await ExceptionHandler.WrapWithCatchAllAsync(async () =>
            {
                // Base
                base.OnAppearing();

                // View Model
                if (ViewModel != null)
                {
                    // Subscribe to View Model events
                    OnSubscribeToViewModelEvents();

                    // Load View Model
                    if (string.IsNullOrEmpty(Title)) Title = ViewModel.PageTitle;
                    // On the first appearance IsLoaded is false, so LoadAsync runs. On a later
                    // appearance with IsLoaded true and the reload flag false, ReappearAsync runs
                    // instead. The toolbar is refreshed after either path.
                    if (!ViewModel.IsLoaded || ReloadViewModelOnReappearing)
                    {
                        await ViewModel.LoadAsync();
                        OnRefreshToolbar();
                    }
                    else
                    {
                        await ViewModel.ReappearAsync();
                        OnRefreshToolbar();
                    }
                }
            });
        }


        protected override async void OnDisappearing()
        {
            // Title is cleared so that the next OnAppearing copies ViewModel.PageTitle again.
            await ExceptionHandler.WrapWithCatchAllAsync(async () =>
            {
                // Title
                Title = string.Empty;

                // Base
                base.OnDisappearing();

                // Unload View Model
                if (ViewModel != null)
                {
                    // Unloading before unsubscribing lets Loading and Completed events raised
                    // during the unload still reach the overlay handlers.
                    await ViewModel.UnloadAsync();
                    OnUnsubscribeFromViewModelEvents();
                }
            });
        }

        /// <summary>
        /// Subscriptions are added on every appearance and removed on every disappearance;
        /// overrides should call base so the two stay paired.
        /// </summary>
        protected virtual void OnSubscribeToViewModelEvents()
        {
            // View Model
            ViewModel.LoadingManager.Loading += LoadingManager_Loading;
            ViewModel.LoadingManager.Completed += LoadingManager_Completed;
        }

        protected virtual void OnUnsubscribeFromViewModelEvents()
        {
            // View Model
            ViewModel.LoadingManager.Loading -= LoadingManager_Loading;
            ViewModel.LoadingManager.Completed -= LoadingManager_Completed;
        }

        /// <summary>
        /// Empty hook, called after each load or reappear.
        /// </summary>
        protected virtual void OnRefreshToolbar()
        {
        }

        #region [ LoadingManager_Loading ]

        /// <summary>
        /// The overlay is created once, on first use, and reused in later loading cycles.
        /// </summary>
        private Grid activityIndicatorGrid = null;

        private void LoadingManager_Loading(object sender, EventArgs e)
        {
            // The page is disabled even when its content is not a Grid and no overlay is shown.
            IsEnabled = false;

            if (Content is Grid grid)
            {
                if (activityIndicatorGrid == null)
                {
                    activityIndicatorGrid = new Grid()
                    {
                        BackgroundColor = Color.FromRgba(1, 1, 1, 0.1),
                    };

                    var activityIndicator = new ActivityIndicator()
                    {
                        IsVisible = true,
                        IsRunning = true,
                        Color = Color.Black,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                    };

                    activityIndicatorGrid.Children.Add(activityIndicator);
                }

                // Spanning every defined column and row makes the overlay cover the whole grid. A
                // grid with no definitions has a single implicit cell, so no span is needed.
                if (grid.ColumnDefinitions.Count > 0) Grid.SetColumnSpan(activityIndicatorGrid, grid.ColumnDefinitions.Count);
                if (grid.RowDefinitions.Count > 0) Grid.SetRowSpan(activityIndicatorGrid, grid.RowDefinitions.Count);

                // The overlay is added as the last child so it draws on top of the existing
                // content.
                grid.Children.Add(activityIndicatorGrid);
            }
        }

        #endregion

        #region [ LoadingManager_Completed ]

        private void LoadingManager_Completed(object sender, EventArgs e)
        {
            // Removal is attempted whenever the overlay has ever been created, and the page is
            // re-enabled in every case.
            if (activityIndicatorGrid != null)
            {
                (Content as Grid).Children.Remove(activityIndicatorGrid);
            }

            IsEnabled = true;
        }

        #endregion

        #endregion
    }
}
