/*
 * Full description of one module: the root parameter group and commands a user works with, plus
 * dictionaries that map names to data types and format measures. FilterByFirmwareVersion produces
 * a layout for one IVersion. IsLockedAlarmLogic is nullable, so null is a third state besides true
 * and false. RefreshPeriod counts 100 ms units, so a value of 5 means 500 ms.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System.Collections.Generic;

    public interface IModuleLayout
    {
        IModuleLayoutInfo ModuleInfo { get; }

        IEnumerable<ICommunicationInfo> Communications { get; }

        IEnumerable<IVersion> FirmwareVersions { get; }

        IEnumerable<IModuleCommand> ModuleCommands { get; }

        IParameterGroup ParametersGroup { get; }

        IParameter ModuleNumberParameter { get; }

        IParameter AlarmLogicParameter { get;  }

        bool? IsLockedAlarmLogic { get;  }

        IEnumerable<IParameter> FirmwareParameters { get; }

        IEnumerable<IRules> RulesParameters { get; }

        IEnumerable<IParameterGroup> ReportGroups { get; }

        IEnumerable<ISavingGroupInfo> SavingGroups { get; }

        /// <summary>
        /// Gets период обновления интерфейса. Указывается в Layout, в системных единицах, равных 100 миллисекундам.
        /// </summary>
        int RefreshPeriod { get; }

        IDictionary<string, IDataType> DataTypes { get; }

        IDictionary<string, IFormatMeasure> FormatMeasures { get; }

        IModuleLayout FilterByFirmwareVersion(IVersion version);
    }
}
