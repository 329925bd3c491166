/*
 * Dialog shown through IVisualController.ShowDialog that raises Closed when it closes.
 */
using System;

namespace Calvotro.ModuleConfigurator.Interfaces
{
    public interface IDialogView
    {
        event Action Closed;
    }
}
