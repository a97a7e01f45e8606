using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Core.DomainServices;
using Presentation.Forms.Business;
using Presentation.Forms.DataFormatters;
using Presentation.Forms.DependencyServices;
using XLabs.Ioc;

namespace BookTand.Tests.ViewModels
{
    /// <summary>
    /// A test double of an interface: every call is recorded and answered by the function given
    /// for its member name (property getters are get_Name); unanswered calls give a completed task
    /// or the default value.
    /// </summary>
    public class Fake : DispatchProxy
    {
        public Dictionary<string, Func<object[], object>> Answers { get; } = new Dictionary<string, Func<object[], object>>();

        public List<(string Name, object[] Args)> Calls { get; } = new List<(string Name, object[] Args)>();

        public static T Of<T>(out Fake fake) where T : class
        {
            var proxy = DispatchProxy.Create<T, Fake>();
            fake = (Fake)(object)proxy;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add((method.Name, args));
            if (Answers.TryGetValue(method.Name, out var answer))
            {
                return answer(args);
            }

            if (method.ReturnType == typeof(Task))
            {
                return Task.CompletedTask;
            }

            return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>
    /// The services the view models resolve, as doubles registered in XLabs' resolver the way
    /// Setup registers the real ones.
    /// </summary>
    public class Doubles
    {
        public Doubles()
        {
            var container = new SimpleContainer();
            container.Register(Fake.Of<ITK2Repository>(out var repository));
            container.Register(Fake.Of<ITK2UserSession>(out var session));
            container.Register(Fake.Of<IAppVersionSettings>(out var settings));
            container.Register(Fake.Of<IDialogService>(out var dialogs));
            container.Register(Fake.Of<IFileStorageService>(out var files));
            container.Register(ExceptionHandler = Fake.Of<IExceptionHandler>(out var exceptionHandler));
            container.Register(Fake.Of<IDateTimeFormatter>(out var formatter));
            Resolver.ResetResolver();
            Resolver.SetResolver(container.GetResolver());

            // The handler runs what it wraps, so failures reach the test.
            exceptionHandler.Answers[nameof(IExceptionHandler.WrapWithExceptionHandlingAsync)] = args => ((Func<Task>)args[0])();
            formatter.Answers[nameof(IDateTimeFormatter.ConvertUtcToDanishTimeZone)] = args => ((DateTime)args[0]).AddHours(1);
            Repository = repository;
            Session = session;
            Settings = settings;
            Dialogs = dialogs;
            Files = files;
        }

        public Fake Repository { get; }
        public Fake Session { get; }
        public Fake Settings { get; }
        public Fake Dialogs { get; }
        public Fake Files { get; }
        public IExceptionHandler ExceptionHandler { get; }

        /// <summary>
        /// Answers a repository member with a completed task of the given result.
        /// </summary>
        public void Answer<TResult>(string member, Func<object[], TResult> result) =>
            Repository.Answers[member] = args => Task.FromResult(result(args));
    }
}
