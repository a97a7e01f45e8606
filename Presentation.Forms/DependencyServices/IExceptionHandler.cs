/*
 * Contract for running actions or async functions inside one of two exception-handling families,
 * with overloads for work that returns nothing and work that returns a value.
 */
using System;
using System.Threading.Tasks;

namespace Presentation.Forms.DependencyServices
{
	public interface IExceptionHandler
	{
		Task WrapWithExceptionHandlingAsync (Action action);
		Task WrapWithExceptionHandlingAsync(Func<Task> functionAsync);
		Task<TOutput> WrapWithExceptionHandlingAsync<TOutput>(Func<Task<TOutput>> functionAsync);

		/// <summary>
		/// Only the catch-all family has a synchronous overload that returns void.
		/// </summary>
		void WrapWithCatchAll(Action action);
		Task WrapWithCatchAllAsync(Func<Task> functionAsync);
		Task<TOutput> WrapWithCatchAllAsync<TOutput>(Func<Task<TOutput>> functionAsync);
	}
}
