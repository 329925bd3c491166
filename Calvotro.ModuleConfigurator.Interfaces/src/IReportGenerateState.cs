/*
 * Observable state of a report being generated: progress, terminal flags, cancellation and a
 * result view. StateChanged passes the state itself.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    using System;

    public interface IReportGenerateState
    {
        int PercentageProgress { get;}

        bool IsCanceled { get; }

        bool IsError { get; }

        string ErrorMessage { get; }

        bool IsSuccess { get; }

        void Cancel();

        void ShowResult();

        event Action<IReportGenerateState> StateChanged;
    }
}
