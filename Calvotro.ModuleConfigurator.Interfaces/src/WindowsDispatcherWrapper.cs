/*
 * Adapts a WPF Dispatcher to IDispatcher. Actions are queued with BeginInvoke or run synchronously
 * with Invoke on the dispatcher's thread. IsInvokeRequired tells a caller whether it is off that
 * thread.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Calvotro.ModuleConfigurator.Interfaces
{
	public class WindowsDispatcherWrapper : IDispatcher
	{
		public WindowsDispatcherWrapper(Dispatcher dispatcher)
		{
			WindowsDispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
		}

		public WindowsDispatcherWrapper()
		{
			// Dispatcher.CurrentDispatcher belongs to the calling thread, so construct this on the
			// thread that should run the actions.
			WindowsDispatcher = Dispatcher.CurrentDispatcher;
		}

		public Dispatcher WindowsDispatcher { get; }

		public void BeginInvoke(Action action)
		{
			if (action == null)
			{
				throw new ArgumentNullException(nameof(action));
			}

			WindowsDispatcher.BeginInvoke(action);
		}

		public void Invoke(Action action)
		{
			if (action == null)
			{
				throw new ArgumentNullException(nameof(action));
			}

			WindowsDispatcher.Invoke(action);
		}

		/// <summary>
		/// True when the caller's managed thread id differs from the dispatcher's thread.
		/// </summary>
		public bool IsInvokeRequired => WindowsDispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId;

		public Thread Thread => WindowsDispatcher.Thread;

		public Dispatcher Dispatcher => WindowsDispatcher;
	}
}
