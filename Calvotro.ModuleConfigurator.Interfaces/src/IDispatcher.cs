/*
 * Abstraction over a WPF Dispatcher and its thread, offering synchronous Invoke and queued
 * BeginInvoke for work on that thread.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    using System;
    using System.Threading;
    using System.Windows.Threading;

    public interface IDispatcher
    {
        bool IsInvokeRequired { get; }

        Thread Thread { get;  }

        Dispatcher Dispatcher { get; }

        void BeginInvoke(Action action);

        void Invoke(Action action);
    }
}
