/*
 * Counts the completed packets of one register; when the count equals the number of parts the
 * register was split into, the queue thread finishes that register's content.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    using Interfaces.Configurations;

    public class RegisterCompletedActionsInfo
    {
        private int currentCompletedAction;

        public RegisterCompletedActionsInfo(IRegister register, int actionsAmount)
        {
            Register = register;
            ActionsAmount = actionsAmount;
        }

        public IRegister Register { get; }

        public int ActionsAmount { get; }

        /// <summary>
        /// Compares with equality, so with ActionsAmount 3 it is true only after the third
        /// PerformAction.
        /// </summary>
        public bool IsAllActionsCompleted => currentCompletedAction == ActionsAmount;

        public void PerformAction()
        {
            currentCompletedAction++;
        }
    }
}
