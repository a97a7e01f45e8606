/*
 * Brackets a loading period: construction calls BeginLoad on the given manager and Dispose calls
 * EndLoad, so a using block marks the load span.
 */
using System;

using Shared.Extensions;

namespace Presentation.Forms.Components
{
    public class LoadingScope : IDisposable
    {
        public LoadingScope(ILoadingManager loadingManager)
        {
            loadingManager.ThrowIfParameterIsNull(nameof(loadingManager));

            LoadingManager = loadingManager;
            // Loading begins only after the null check passes, so a null manager throws before any
            // load is started.
            LoadingManager.BeginLoad();
        }

        private ILoadingManager LoadingManager { get; }

        public void Dispose()
        {
            LoadingManager.EndLoad();
        }
    }
}
