/*
 * Checks that NotifyTaskCompletion follows a pending task's state and raises PropertyChanged for
 * Result once the task completes or faults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Presentation.Forms.ViewModels;
using Xunit;

namespace BookTand.Tests
{
    public class NotifyTaskCompletionTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task StatesFollowTheTaskAndAreAnnouncedWhenItEnds(bool fails)
        {
            var source = new TaskCompletionSource<List<int>>();
            var completion = new NotifyTaskCompletion<List<int>>(source.Task);
            var announced = new TaskCompletionSource<bool>();
            // The test waits on the Result notification rather than on the task, because the
            // wrapper changes its state after the task ends; the five-second WaitAsync turns a
            // missing notification into a TimeoutException instead of a hang.
            completion.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(completion.Result)) announced.TrySetResult(true); };

            Assert.True(completion.IsNotCompleted);
            Assert.False(completion.IsSuccessfullyCompleted || completion.IsFaulted);

            var list = new List<int> { 1 };
            if (fails) source.SetException(new InvalidOperationException()); else source.SetResult(list);
            await announced.Task.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.False(completion.IsNotCompleted);
            Assert.Equal(!fails, completion.IsSuccessfullyCompleted);
            Assert.Equal(fails, completion.IsFaulted);
            // A faulted task leaves Result null instead of rethrowing, while a successful one
            // exposes a list equal to the one set.
            Assert.Equal(fails ? null : list, completion.Result);
        }
    }
}
