using System.ComponentModel;
using System.Threading.Tasks;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// Wraps a running task for binding: the state properties and Result change when it ends.
    /// </summary>
    public class NotifyTaskCompletion<TResult> : INotifyPropertyChanged
    {
        public NotifyTaskCompletion(Task<TResult> task)
        {
            Task = task;
            if (!task.IsCompleted)
            {
                _ = WatchTaskAsync();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task<TResult> Task { get; }

        /// <summary>
        /// The default value until the task has run to completion.
        /// </summary>
        public TResult Result => IsSuccessfullyCompleted ? Task.Result : default(TResult);

        public bool IsCompleted => Task.IsCompleted;

        public bool IsNotCompleted => !Task.IsCompleted;

        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

        public bool IsFaulted => Task.IsFaulted;

        private async Task WatchTaskAsync()
        {
            try
            {
                await Task;
            }
            catch
            {
                // The failure is shown through IsFaulted.
            }

            foreach (var name in new[] { nameof(IsCompleted), nameof(IsNotCompleted), nameof(IsSuccessfullyCompleted), nameof(IsFaulted), nameof(Result) })
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
