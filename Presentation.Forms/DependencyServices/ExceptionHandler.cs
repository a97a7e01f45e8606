/*
 * Every wrapper runs the given work inside try/catch and swallows any exception. The
 * WrapWithExceptionHandling methods pass the exception to HandleExceptionAsync, which logs it and,
 * when ShowExceptionErrorMessage is set, awaits an error dialog. The WrapWithCatchAll methods only
 * log. Wrappers that return a result give default(TOutput) on failure: null for reference types,
 * zero or false for value types. HandleGlobalTerminatingException starts the same handling without
 * waiting for it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Presentation.Forms.Configuration;
using Presentation.Forms.Resources;
using Shared.Extensions;

namespace Presentation.Forms.DependencyServices
{
    /// <summary>
    /// WrapWithExceptionHandling logs a failure and shows an error dialog when the diagnostics
    /// settings ask for it; WrapWithCatchAll only logs. Neither lets the exception through.
    /// </summary>
    public class ExceptionHandler : IExceptionHandler, IGlobalExceptionHandler
    {
        public ExceptionHandler(ILoggingHandler loggingHandler, IDialogService dialogService, IDiagnosticsSettings diagnosticsSettings)
        {
            loggingHandler.ThrowIfParameterIsNull(nameof(loggingHandler));
            LoggingHandler = loggingHandler;

            dialogService.ThrowIfParameterIsNull(nameof(dialogService));
            DialogService = dialogService;

            diagnosticsSettings.ThrowIfParameterIsNull(nameof(diagnosticsSettings));
            DiagnosticsSettings = diagnosticsSettings;
        }

        private ILoggingHandler LoggingHandler { get; }

        private IDialogService DialogService { get; }

        private IDiagnosticsSettings DiagnosticsSettings { get; }

        public async Task WrapWithExceptionHandlingAsync(Action action)
        {
            try
            {
                // The action runs synchronously, so when it succeeds the returned Task is already
                // complete. Only the dialog on failure is awaited.
                action();
            }
            catch (Exception exception)
            {
                await HandleExceptionAsync(exception);
            }
        }

        public async Task WrapWithExceptionHandlingAsync(Func<Task> functionAsync)
        {
            try
            {
                // Awaiting inside the try means both a synchronous throw and a faulted task land
                // in this catch.
                await functionAsync();
            }
            catch (Exception exception)
            {
                await HandleExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Returns the default value when the function fails.
        /// </summary>
        public async Task<TOutput> WrapWithExceptionHandlingAsync<TOutput>(Func<Task<TOutput>> functionAsync)
        {
            try
            {
                return await functionAsync();
            }
            catch (Exception exception)
            {
                await HandleExceptionAsync(exception);
                // This is reached only after any dialog is closed. For Task<int>, for example, the
                // caller gets 0.
                return default(TOutput);
            }
        }

        public void WrapWithCatchAll(Action action)
        {
            try
            {
                // This runs synchronously and only logs, so event handlers such as timer ticks can
                // use it without awaiting anything.
                action();
            }
            catch (Exception exception)
            {
                LoggingHandler.LogException(exception);
            }
        }

        public async Task WrapWithCatchAllAsync(Func<Task> functionAsync)
        {
            try
            {
                await functionAsync();
            }
            catch (Exception exception)
            {
                LoggingHandler.LogException(exception);
            }
        }

        /// <summary>
        /// Returns the default value when the function fails.
        /// </summary>
        public async Task<TOutput> WrapWithCatchAllAsync<TOutput>(Func<Task<TOutput>> functionAsync)
        {
            try
            {
                return await functionAsync();
            }
            catch (Exception exception)
            {
                LoggingHandler.LogException(exception);
                return default(TOutput);
            }
        }

        /// <summary>
        /// The app is ending, so the error dialog is not awaited.
        /// </summary>
        public void HandleGlobalTerminatingException(Exception exception)
        {
            // The discard drops the task, so a failure inside the logging or the dialog is not
            // observed here.
            _ = HandleExceptionAsync(exception);
        }

        private async Task HandleExceptionAsync(Exception exception)
        {
            LoggingHandler.LogException(exception);

            // With the flag off, the failure is only logged and the user sees nothing.
            if (DiagnosticsSettings.ShowExceptionErrorMessage)
            {
                // An HttpRequestException, or any subclass of it, gets the communication message.
                // Any other type, including one that only wraps an HttpRequestException as its
                // inner exception, gets the default message.
                var message = exception is HttpRequestException
                    ? AppResources.ExceptionHandler_ErrorDialog_HttpCommunicationErrorMessage
                    : AppResources.ExceptionHandler_ErrorDialog_DefaultErrorMessage;
                // This is awaited, so the wrapper's Task completes only after the user closes the
                // dialog.
                await DialogService.ShowMessageAsync(message, AppResources.ExceptionHandler_ErrorDialog_Title);
            }
        }
    }
}
