/*
 * Host services for the UI: info messages, dialogs, message boxes, a loading dialog and the UI
 * dispatcher. ShowMessageBox mixes a WPF button type with Windows Forms icon and result types.
 * ShowLoadingDialog returns an Action for the caller to invoke later.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    using System;
    using System.Windows;
    using System.Windows.Forms;

    public interface IVisualController
    {
        IDispatcher Dispatcher { get; }

        void ShowInfoMessage(InfoMessageData infoMessageData);

        void ShowDialog(IDialogView view);

        void ShowMessageBox(string message, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxIcon icon = MessageBoxIcon.Asterisk, Action<DialogResult> result = null);

        Action ShowLoadingDialog();
    }
}
