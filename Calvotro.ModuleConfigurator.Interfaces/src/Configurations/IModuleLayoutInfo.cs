/*
 * Summary of a layout offered for selection, as returned by
 * IModuleLayoutsProvider.GetModuleLayoutInfos. SelectedCommunication is its only settable member.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System.Collections.Generic;

    public interface IModuleLayoutInfo
    {
        string Name { get; }
        
        string EquipmentName { get; }

        string Description { get; }

        object IconName { get; }
        
        bool SignatureIsValid { get;  }

        string Version { get; }

        bool IsDevXml { get; }

        IEnumerable<ICommunicationInfo> Communications { get; }

        ICommunicationInfo SelectedCommunication { get; set; }
    }
}
