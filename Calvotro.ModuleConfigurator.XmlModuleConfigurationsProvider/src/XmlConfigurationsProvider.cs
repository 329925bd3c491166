/*
 * Lists XML module configuration files and turns a chosen one into a module layout. Listing scans
 * the main folder and any additional folders, preferring an en-US subfolder outside the ru-RU UI
 * culture. It reads only the ModuleLayout attributes, Version and Description of each file, and
 * caches the result for later calls. Building a layout inlines Include elements, validates the
 * text against the schema at XsdSchemaPath, checks the signature and hands each known element to
 * XmlConfigurationParser. The resulting parameter group tree is then post-processed in a fixed
 * order, and a failed parse gives null plus a message box when a visual controller has been set.
 */
namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using NLog;
    using Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer;
    using Calvotro.ModuleConfigurator.Interfaces;
    using Calvotro.ModuleConfigurator.Interfaces.Configurations;
    using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Entities;
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

    /// <summary>
    /// Поставщик XML-конфигураций модулей
    /// </summary>
    public class XmlConfigurationsProvider : IModuleLayoutsProvider
    {
        #region Private Fields

        /// <summary>
        /// Optional target for error message boxes. While it is null, schema messages are dropped
        /// and parse errors are only logged.
        /// </summary>
        private IVisualController visualController;
        /// <summary>
        /// Cache of listed infos, including those with Version 0.0.0.1. It stays null until the
        /// first listing and is then returned as is, so files added later are not seen by this
        /// instance.
        /// </summary>
        private List<XmlModuleConfigurationInfo> xmlModuleConfigurationInfos;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Количество групп, ниже которого дерево будет строится из вложенных GuiNode, а не из таблицы 32x32
        /// </summary>
        public const int BuildTableAsNodesMaxGroupsLength = 32;

        #endregion Public Fields

        #region Private Fields

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Создает экземпляр провайдера
        /// </summary>
        /// <param name="fullDir"> Основная папка с файлами конфигураций </param>
        /// <param name="additionalXmlDir"> Дополнительные папки с файлами конфигураций </param>
        public XmlConfigurationsProvider(string fullDir, string[] additionalXmlDir = null)
        {
            FullDir = fullDir;
            AdditionalXmlDir = additionalXmlDir;

            // The schema file is looked up beside this assembly, not beside the configuration
            // files. If the assembly has no directory, XsdSchemaPath stays null until it is set.
            var curDir = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory;
            if (curDir != null)
            {
                var directoryName = curDir.FullName;
                XsdSchemaPath = Path.Combine(directoryName, XmlConstants.XsdSchemaFilePath);
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Read on each GetModuleLayout call, so setting it later changes the schema used by the
        /// next parse.
        /// </summary>
        public string XsdSchemaPath { get; set; }

        public string FullDir { get; set; }

        public string[] AdditionalXmlDir { get; set; }

        #endregion Public Properties

        public string Name => "XML-provider";

        #region Public Methods
        
        /// <summary>
        /// Возвращает всю доступную информацию о конфигурациях модулей
        /// </summary>
        /// <returns> Объекты для создания конфигураций </returns>
        public IEnumerable<IModuleLayoutInfo> GetModuleLayoutInfos() => GetModuleLayoutInfosWithOld().Where(x => x.Version != "0.0.0.1");

        /// <summary>
        /// Создает конфигурацию
        /// </summary>
        /// <param name="moduleConfigurationInfo"> Объект, возвращаемый методом <see cref="GetModuleLayoutInfos"/> </param>
        /// <returns> Конфигурация модуля </returns>
        public IModuleLayout CreateModuleLayout(IModuleLayoutInfo moduleConfigurationInfo)
        {
            if (moduleConfigurationInfo == null)
            {
                throw new ArgumentNullException(nameof(moduleConfigurationInfo));
            }

            // The path is null when no listed info matches, either by reference or by Name,
            // Description and Version.
            var path = GetFileNameByModuleConfigurationInfo(moduleConfigurationInfo);

            return GetModuleLayout(path);
        }

        /// <summary>
        /// Returns null when some rule tag has no register or the file fails to parse; the message
        /// is shown then.
        /// </summary>
        public IModuleLayout GetModuleLayout(string path)
        {
            var schemas = new XmlSchemaSet();
            // Only elements in this namespace are checked against the schema file.
            schemas.Add("http://tempuri.org/ModuleTuningLayout.xsd", XsdSchemaPath);

            // Whitespace and comments are skipped, so the switch below meets only elements and
            // their text.
            var readXmlSettings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Document,
                IgnoreWhitespace = true,
                IgnoreComments = true,
                ValidationType = ValidationType.Schema,
                Schemas = schemas
            };

            // Добавляем обработчик для проверки файла настроек
            readXmlSettings.ValidationEventHandler += ProcessValidationEvent;

            // The element handlers fill this step by step. It is returned only if every step
            // succeeds.
            var configurationResult = new ModuleConfiguration();

            // The signature is checked on the raw file at path; included files are not covered by
            // it, so a file with includes is not reported as signed.
            configurationResult.InternalModuleInfo.SignatureIsValid = XmlSignChecker.CheckXmlSign(Properties.Resources.PublicKey, path);

            var validationResult = false;
            // Include elements are inlined before parsing. A missing include file or an unreadable
            // path throws here, before the try block, so the exception reaches the caller instead
            // of producing null.
            string configFileText = ConfigurationFileIncludeAggregator.Aggregate(path);
            configurationResult.InternalModuleInfo.SignatureIsValid &= configFileText == File.ReadAllText(path);
            // Parsing reads the inlined text, so elements from included files are handled like the
            // main file's own.
            var stringReader = new StringReader(configFileText);

            try
            {
                // Используем xmlreader для чтения файла
                using (var readerLayout = XmlReader.Create(stringReader, readXmlSettings))
                {
                    // IsStartElement first moves to the next content node. The parsers below read
                    // from this same reader, so the loop resumes wherever they stop.
                    while (readerLayout.Read())
                    {
                        if (readerLayout.IsStartElement())
                        {
                            var element = readerLayout.Name;
                            // Names are compared case-sensitively, and elements not listed here
                            // are passed over by Read.
                            switch (element)
                            {
                                case "ModuleLayout":

                                    // Содержит основную информацию о модуле
                                    configurationResult.InternalModuleInfo.Name = readerLayout.GetAttribute("Model");
                                    configurationResult.InternalModuleInfo.IconName = readerLayout.GetAttribute("Icon");
                                    configurationResult.InternalModuleInfo.EquipmentName = readerLayout.GetAttribute("EquipmentName");
                                    // A missing RefreshPeriod gives 0, as Convert.ToInt32 returns
                                    // 0 for null. A non-numeric value throws, and the layout comes
                                    // out null.
                                    configurationResult.InternalRefreshPeriod = Convert.ToInt32(readerLayout.GetAttribute("RefreshPeriod"));
                                    configurationResult.InternalFirmwareTagName = readerLayout.GetAttribute("FirmWareTagName");
                                    configurationResult.InternalModuleNumberTagName = readerLayout.GetAttribute("ModuleNumberTagName");

                                    string sourceInterface = readerLayout.GetAttribute("Interface");
                                    byte moduleAddress = (byte)XmlConfigurationParser.ParseHexValue(readerLayout.GetAttribute("Address"));

                                    // A missing or non-numeric RequestTimeout leaves 0.
                                    uint.TryParse(
                                        readerLayout.GetAttribute("RequestTimeout"), 
                                        out uint moduleRequestTimeout);

                                    // For example, a byte address of 16 and no RequestTimeout give
                                    // Protocol=X;BusAddress=16;RequestTimeout=0, where X is the
                                    // Interface attribute. The address is written in decimal.
                                    string mc01CommunicatorSettings =
                                        $"Protocol={sourceInterface};" +
                                        $"BusAddress={moduleAddress};" +
                                        $"RequestTimeout={moduleRequestTimeout}";

                                    string modbusCommunicatorSettings = "";
                                    string modbusCalvotroCommunicatorSettings = "";

                                    var maxReadWriteByteLength = readerLayout.GetAttribute("MaxReadWriteByteLength");
                                    // Both Modbus setting strings get MaxReadWriteByteLength only
                                    // when the attribute parses as an unsigned integer; otherwise
                                    // they stay empty. The MC01 settings here never carry it.
                                    if (maxReadWriteByteLength != null && uint.TryParse(maxReadWriteByteLength, out var maxReadWriteByteLengthResult))
                                    {
                                        modbusCommunicatorSettings = $"MaxReadWriteByteLength={maxReadWriteByteLengthResult}";
                                        modbusCalvotroCommunicatorSettings = $"MaxReadWriteByteLength={maxReadWriteByteLengthResult}";
                                    }

                                    // Four communicator entries are added in a fixed order, and
                                    // the two Modbus RTU entries share one settings string.
                                    configurationResult.InternalCommunications.Add(new XmlCommunicationInfo()
                                    {
                                        CommunicatorName = "MC01Communicator",
                                        Settings = mc01CommunicatorSettings

                                    });
                                    configurationResult.InternalCommunications.Add(new XmlCommunicationInfo()
                                    {
                                        CommunicatorName = "ModbusRtuCommunicator",
                                        Settings = modbusCommunicatorSettings

                                    });
                                    configurationResult.InternalCommunications.Add(new XmlCommunicationInfo()
                                    {
                                        CommunicatorName = "ModbusRtuOverTcpCommunicator",
                                        Settings = modbusCommunicatorSettings

                                    });
                                    configurationResult.InternalCommunications.Add(new XmlCommunicationInfo()
                                    {
                                        CommunicatorName = "ModbusRtuCalvotroCommunicator",
                                        Settings = modbusCalvotroCommunicatorSettings
                                    });
                                    // The module info carries them too, as a listed info does.
                                    configurationResult.InternalModuleInfo.InternalCommunications.AddRange(configurationResult.InternalCommunications.Cast<XmlCommunicationInfo>());
                                    break;
                                case "Version":

                                    // Версия файла
                                    configurationResult.InternalModuleInfo.Version = readerLayout.ReadString();
                                    break;
                                case "Description":

                                    // Описание конфигурации
                                    configurationResult.InternalModuleInfo.Description = readerLayout.ReadString();
                                    break;
                                case "DataTypes":
                                    
                                    // Форматы данных
                                    XmlConfigurationParser.ParseDataTypes(readerLayout, configurationResult);
                                    break;
                                case "ParameterFormats":
                                    
                                    // Форматы отображения для параметров
                                    XmlConfigurationParser.ParseParameterFormats(readerLayout, configurationResult);
                                    break;
                                case "PropertyCategory":

                                    // Описание РОП
                                    configurationResult.InternalParameterGroup.Name = readerLayout.GetAttribute("Title");
                                    configurationResult.InternalParameterGroup.Tag = readerLayout.GetAttribute("Tag");

                                    configurationResult.InternalParameterGroup.GuiPluginName = readerLayout.GetAttribute("GuiNode");
                                    
                                    // TableView and SplitColumnsView must be present and must name
                                    // an enum member, with case ignored. A missing or unknown
                                    // value throws, and the whole layout comes out null.
                                    configurationResult.InternalParameterGroup.TableView =
                                        (ETableView)Enum.Parse(typeof(ETableView), readerLayout.GetAttribute("TableView"), true);

                                    var splitColumnsNumberAttribute = readerLayout.GetAttribute("SplitColumnsNumber");
                                    // A blank SplitColumnsNumber or ColumnWidth gives null, and
                                    // any other non-integer text throws.
                                    configurationResult.InternalParameterGroup.SplitColumnsNumber = string.IsNullOrWhiteSpace(splitColumnsNumberAttribute) ? (int?)null : int.Parse(splitColumnsNumberAttribute);

                                    string columnWidthAttribute = readerLayout.GetAttribute("ColumnWidth");
                                    configurationResult.InternalParameterGroup.ColumnWidth = string.IsNullOrWhiteSpace(columnWidthAttribute) ? (int?)null : int.Parse(columnWidthAttribute);

                                    configurationResult.InternalParameterGroup.SplitColumnsView = (ESplitColumnsView)Enum.Parse(typeof(ESplitColumnsView), readerLayout.GetAttribute("SplitColumnsView"), true);

                                    configurationResult.InternalParameterGroup.FirmWareAvailabilityChecker = new AvailabilityChecker(readerLayout.GetAttribute("FirmWareVisibility"));

                                    // The root group filled here is the tree that every
                                    // post-processing step below walks.
                                    XmlConfigurationParser.ParsePropertyCategory(readerLayout, configurationResult, (XmlParameterGroup) configurationResult.ParametersGroup);
                                    break;
                                case "DeviceCheck":

                                    // Описание параметров, проверяющих версию ПО МП на устройстве и проверку состояния ошибки записи в EEPROM
                                    XmlConfigurationParser.ParseCheckRules(readerLayout, configurationResult);
                                    break;
                                case "FirmWareVersions":

                                    // Описание версий ПО МП в файле конфигурации
                                    XmlConfigurationParser.ParseFirmWareVersions(readerLayout, configurationResult);
                                    break;
                               case "ReportLayout":
                                    // Настройка отчетов
                                    XmlConfigurationParser.ParseReportLayout(readerLayout, configurationResult);
                                    break;
                               case "SavingGroups":
                                    // Группы сохранения параметров
                                    XmlConfigurationParser.ParseSavingGroups(readerLayout, configurationResult);
                                    break;
                            }
                        }
                    }
                }

                // Every rule whose tag did not resolve to a register is listed in one message. For
                // example, two unknown tags give two lines after the header.
                if (configurationResult.InternalXmlRules.Any(x => x.Register == null))
                {
                    var errorList = "Неверно указаны тэги в конфигурации:\n";

                    var xmlRuleParameters = configurationResult.InternalXmlRules.Where(x => x.Register == null);
                    foreach (var xmlRuleParameter in xmlRuleParameters)
                    {
                        errorList += $"\n Тэга {xmlRuleParameter.TagName} не существует";
                    }

                    // Set before throwing; the catch below sets it for every other failure too.
                    validationResult = true;

                    throw new Exception(errorList);
                }

                // SetParents must run first, because the table split below looks up each group's
                // parent list. The refresh flags, tag paths and level numbers computed after the
                // split then cover the new table groups.
                SetParents(configurationResult.InternalParameterGroup);

                // A split group is replaced in its parent's list, so this step runs before the
                // passes that derive values from the tree.
                SplitColumnTableGuiNodeIfRequired(configurationResult.InternalParameterGroup);

                // Runs after the split, which copies IsRefreshing onto each new table group.
                SetRefreshingForParameters(configurationResult.InternalParameterGroup);

                // Paths are built after the split, so parameters moved into a new table group get
                // that group's tag in their path, for example Tag_1_4.
                SetPathForAllObjectsParametersGroup(configurationResult.InternalParameterGroup, null);

                // Level numbering starts from whatever LevelNumber the root already has.
                CountCharacters(configurationResult.InternalParameterGroup);

                // Needs the final tree, because it searches every parameter by tag.
                SetFirmWareParameters(configurationResult);
            }
            catch (Exception ex)
            {
                // Schema messages reach the user only through ProcessValidationEvent; this log
                // covers exceptions thrown during the parse.
                logger.Error(ex, "Error purse xml configuration. " + ex.Message);
                validationResult = true;
                // Without a visual controller (no desktop) the error is only logged.
                if (visualController != null)
                    ShowErrorMessage(ex.Message);
            }

            // A failed parse gives null, not the partial result.
            if (validationResult)
            {
                configurationResult = null;
                return configurationResult;
            }

            // Runs outside the try block, so its exceptions reach the caller rather than giving
            // null.
            JoinSameRegisters(configurationResult);
            return configurationResult;
        }

        /// <summary>
        /// Any UI culture other than ru-RU uses the en-US subfolder when it exists. For example,
        /// en-GB or de-DE with that folder read only the en-US files, while ru-RU reads the main
        /// folder. A missing folder makes Directory.GetFiles throw, which the callers catch.
        /// </summary>
        private string[] GetPathNamesByCurrentUiCulture(string path)
        {
            var xmlDirEnUs = Path.Combine(path, "en-US");
            
            if (CultureInfo.CurrentUICulture.Name != "ru-RU" && Directory.Exists(xmlDirEnUs))
            {
                // Only xml files directly in the chosen folder are taken, and subfolders are not
                // searched.
                string[] names = Directory.GetFiles(xmlDirEnUs, "*.xml", SearchOption.TopDirectoryOnly);
                return names;
            }
            else
            {
                string[] names = Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly);
                return names;
            }
        }

        /// <summary>
        /// Returns every listed info, including those that GetModuleLayoutInfos filters out by
        /// version. Placeholders for unreadable additional folders come first, then main-folder
        /// files, then additional-folder files in the given order.
        /// </summary>
        public IEnumerable<IModuleLayoutInfo> GetModuleLayoutInfosWithOld()
        {
            // Once built, the cached list is returned, even when a failure left it empty.
            if (xmlModuleConfigurationInfos != null)
            {
                return xmlModuleConfigurationInfos;
            }

            xmlModuleConfigurationInfos = new List<XmlModuleConfigurationInfo>();
            int countPathMain = 0;

            List<string> pathNames = new List<string>();
            try
            {
                pathNames.AddRange(GetPathNamesByCurrentUiCulture(FullDir));
                // countPathMain marks where the main-folder files end in the combined list.
                countPathMain = pathNames.Count();
            }
            catch (Exception ex)
            {
                // If the main folder cannot be read, the empty list is cached and returned, and
                // the additional folders are not tried.
                logger.Error(ex);
                return xmlModuleConfigurationInfos;
            }

            if (AdditionalXmlDir != null)
            {
                foreach (var additionalDir in AdditionalXmlDir)
                {
                    try
                    {
                        pathNames.AddRange(GetPathNamesByCurrentUiCulture(additionalDir));
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        // A folder that fails to list adds a placeholder info named ExistWithError
                        // that carries the error text, and the scan goes on with the next folder.
                        xmlModuleConfigurationInfos.Add(new XmlModuleConfigurationInfo()
                        {
                            Name = "ExistWithError",
                            Description = ex.Message + "\n"
                        });
                    }
                }
            }


            // fileIndex advances once per path, including skipped and failed files, so it stays
            // equal to the path's position in names.
            int fileIndex = 0;
            string[] names = pathNames.ToArray();
            foreach (var path in names)
                try
                {
                    bool isIncluded = false;
                    // The raw file is read without schema validation and without inlining
                    // includes, so attributes and elements inside included files are not seen
                    // here.
                    using (XmlReader readerLayout = XmlReader.Create(path))
                    {
                        // A file with no ModuleLayout element is skipped; fileIndex still counts it.
                        if (!readerLayout.ReadToFollowing("ModuleLayout"))
                        {
                            fileIndex++;
                            continue;
                        }
                        string moduleModel = readerLayout.GetAttribute("Model");
                        string icon = readerLayout.GetAttribute("Icon");
                        string equipmentName = readerLayout.GetAttribute("EquipmentName");

                        string version = null;
                        string description = null;

                        string sourceInterface = readerLayout.GetAttribute("Interface");
                        // The address, timeout and Modbus settings are built the same way as in
                        // GetModuleLayout.
                        byte moduleAddress = (byte)XmlConfigurationParser.ParseHexValue(readerLayout.GetAttribute("Address"));

                        uint.TryParse(readerLayout.GetAttribute("RequestTimeout"), out uint moduleRequestTimeout);

                        string mc01CommunicatorSettings =
                            $"Protocol={sourceInterface};" +
                            $"BusAddress={moduleAddress};" +
                            $"RequestTimeout={moduleRequestTimeout}";

                        string modbusCommunicatorSettings = "";
                        string modbusCalvotroCommunicatorSettings = "";

                        var maxReadWriteByteLength = readerLayout.GetAttribute("MaxReadWriteByteLength");
                        if (maxReadWriteByteLength != null && uint.TryParse(maxReadWriteByteLength, out var maxReadWriteByteLengthResult))
                        {
                            modbusCommunicatorSettings = $"MaxReadWriteByteLength={maxReadWriteByteLengthResult}";
                            modbusCalvotroCommunicatorSettings = $"MaxReadWriteByteLength={maxReadWriteByteLengthResult}";
                        }

                        // This list has three entries; ModbusRtuOverTcpCommunicator is added only
                        // when the full layout is built.
                        var internalCommunications = new List<XmlCommunicationInfo>()
                        {
                            new XmlCommunicationInfo()
                            {
                                CommunicatorName = "MC01Communicator",
                                Settings = mc01CommunicatorSettings

                            },
                            new XmlCommunicationInfo()
                            {
                                CommunicatorName = "ModbusRtuCommunicator",
                                Settings = modbusCommunicatorSettings
                            },
                            new XmlCommunicationInfo()
                            {
                                CommunicatorName = "ModbusRtuCalvotroCommunicator",
                                Settings = modbusCalvotroCommunicatorSettings
                            }
                        };

                        try
                        {
                            // ReadToFollowing searches forward from ModuleLayout in document
                            // order. If Version is absent, it consumes the rest of the file, so
                            // Description is then not found either.
                            if (readerLayout.ReadToFollowing("Version"))
                                version = readerLayout.ReadString();
                        }
                        catch
                        {
                            version = null;
                        }
                        try
                        {
                            // Description is found only if it follows Version in the file.
                            if (readerLayout.ReadToFollowing("Description"))
                                description = readerLayout.ReadString();
                        }
                        catch
                        {
                            description = null;
                        }

                        // fileIndex counts every file before this one, as countPathMain counts every file
                        // in the main folder.
                        if (fileIndex >= countPathMain)
                            isIncluded = true;
                        // The signature is checked on each listed file. isDevXml is true only for
                        // files from the additional folders.
                        xmlModuleConfigurationInfos.Add(new XmlModuleConfigurationInfo(moduleModel, description, icon, path, version, XmlSignChecker.CheckXmlSign(Properties.Resources.PublicKey, path), equipmentName, isDevXml: isIncluded)
                        { InternalCommunications = internalCommunications });
                        fileIndex++;
                    }
                }
                catch (Exception ex)
                {
                    // A file that fails to read is logged and left out of the list.
                    logger.Error(ex);
                    fileIndex++;
                    continue;
                }

            return xmlModuleConfigurationInfos;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// RowNumber counts only this group's own parameters that have IsReporting set, not those
        /// of child groups. For example, three reporting and two other parameters give 3.
        /// </summary>
        public static void CountCharacters(XmlParameterGroup parametersGroup)
        {
            parametersGroup.RowNumber = 0;
            foreach (XmlParameter prm in parametersGroup.Parameters)
            {
                if (prm.IsReporting)
                    parametersGroup.RowNumber++;
            }

            foreach (XmlParameterGroup childGroup in parametersGroup.InternalChildGroups)
            {
                // Each child's level is its parent's plus one, and it is set before recursing so
                // that grandchildren build on it.
                childGroup.LevelNumber = parametersGroup.LevelNumber+1;
                CountCharacters(childGroup);
            }
        }

        /// <summary>
        /// Функция установления связи родитель-ребенок для групп параметров
        /// </summary>
        /// <param name="group"> группа параметров </param>
        private static void SetParents(XmlParameterGroup group)
        {
            // Every parameter points to the group that holds it, and every child group to its
            // parent; the table split relies on these parent links.
            group.InternalParameters.ForEach(x => x.ParameterGroup = group);
            foreach (var childGroup in group.InternalChildGroups)
            {
                childGroup.InternalParentGroup = group;
                SetParents(childGroup);
            }
        }

        /// <summary>
        /// Optional. Without it, schema messages are dropped and parse errors are only logged.
        /// </summary>
        public void SetVisualController(IVisualController visualController) => this.visualController = visualController;

        /// <summary>
        /// Функция установления флага обновления параметров в POP-группе
        /// </summary>
        /// <param name="group"> группа параметров </param>
        private static void SetRefreshingForParameters(XmlParameterGroup group)
        {
            // Если принудительное обновление в PropertyCategory.Group.Enable, то для всех параметров устанавливаем обновление.
            // Если принудительного обнровления на группе нет, то для дочерних групп операция будет выполняться
            if (group.IsRefreshing)
            {
                // Only this group's own parameters are forced. Child groups are forced only if
                // their own IsRefreshing is set.
                group.InternalParameters.ForEach(x => x.IsRefreshing = true);
            }
            foreach (var childGroup in group.InternalChildGroups)
            {
                SetRefreshingForParameters(childGroup);
            }
        }

        /// <summary>
        /// Builds dotted tag paths top-down. A group without a Tag takes its parent's path, and
        /// when neither a Tag nor a parent path exists, TagsPath is left as it was.
        /// </summary>
        private static void SetPathForAllObjectsParametersGroup(XmlParameterGroup group, string path)
        {
            // For example, root Tag M, child Tag Ch and parameter Tag P give M, M.Ch and M.Ch.P.
            if (!string.IsNullOrEmpty(group.Tag) && string.IsNullOrEmpty(path))
            {
                group.TagsPath = group.Tag;
            }
            else if (string.IsNullOrEmpty(group.Tag) && !string.IsNullOrEmpty(path))
            {
                group.TagsPath = path;
            }
            else if (!string.IsNullOrEmpty(group.Tag) && !string.IsNullOrEmpty(path))
            {
                group.TagsPath = path + "." + group.Tag;
            }

            // Parameters and commands get their group's path plus their own Tag, also in groups
            // whose path was inherited.
            group.InternalParameters.ForEach(x => x.TagsPath = group.TagsPath + "." + x.Tag);
            group.InternalCommands.ForEach(x => x.TagsPath = group.TagsPath + "." + x.Tag);

            foreach (var childGroup in group.InternalChildGroups)
            {
                SetPathForAllObjectsParametersGroup(childGroup, group.TagsPath);
            }
        }

        /// <summary>
        /// Обработчик события при неверной валидации файла
        /// </summary>
        /// <param name="sender"> Отправитель </param>
        /// <param name="e"> Параметр события </param>
        private void ProcessValidationEvent(object sender, ValidationEventArgs e)
        {
            // Schema messages whose text contains Signature are dropped, and the others are shown
            // only when a visual controller is set. They are not logged and do not stop the parse,
            // because an attached handler replaces the reader's exception.
            if (!e.Message.Contains("Signature") && visualController != null)
                ShowErrorMessage(e.Message);
        }

        /// <summary>
        /// Kept apart from its callers: the message box names WPF types, which a runtime without WPF
        /// cannot load, so only this method fails there and its callers still run.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            // The callback ignores the result of the message box.
            visualController.ShowMessageBox(message, MessageBoxButton.OK, MessageBoxIcon.Error, _ => { });
        }

        /// <summary>
        /// Метод возвращает полное имя файла конфигурации по информации на этом файле
        /// </summary>
        /// <param name="moduleConfigurationInfo">
        /// Информация о конфигурации, полное имя файла которой требуется
        /// получить.
        /// </param>
        /// <returns>
        /// Полное имя файла конфигурации
        /// </returns>
        private string GetFileNameByModuleConfigurationInfo(IModuleLayoutInfo moduleConfigurationInfo)
        {
            // An info taken from the cached list is used directly. Any other info is matched by
            // Name, Description and Version, and the first match wins.
            string fileName = null;
            if (xmlModuleConfigurationInfos != null && xmlModuleConfigurationInfos.Contains(moduleConfigurationInfo))
                fileName = ((XmlModuleConfigurationInfo)moduleConfigurationInfo).FileName;
            else
            {
                GetModuleLayoutInfos();
                XmlModuleConfigurationInfo configurationInfo =
                    xmlModuleConfigurationInfos.Find(x => x.Name == moduleConfigurationInfo.Name &&
                                                          x.Description == moduleConfigurationInfo.Description &&
                                                          x.Version == moduleConfigurationInfo.Version);
                if (configurationInfo != null)
                    fileName = configurationInfo.FileName;
            }
            return fileName;
        }

        /// <summary>
        /// Метод включает режим отображения параметрической группы в виде списка
        /// </summary>
        /// <param name="parameterGroup"></param>
        public static bool EnableTableAsCombobox(IParameterGroup parameterGroup)
        {
            // For example, in Auto mode 32 child groups stay nodes and 33 switch to the combo box;
            // AsComboBox switches whatever the count.
            return (parameterGroup.SplitColumnsView == ESplitColumnsView.AsComboBox ||

                   (parameterGroup.SplitColumnsView == ESplitColumnsView.Auto && parameterGroup.ChildGroups.Count() > BuildTableAsNodesMaxGroupsLength));
        }

        /// <summary>
        /// Метод разделяет одну параметрическую группу GuiNode='Table' на несколько вложенных групп параметров при установленном 
        /// свойстве SplitColumnsNumber
        /// </summary>
        /// <param name="parameterGroups"></param>
        private static void SplitColumnTableGuiNodeIfRequired(XmlParameterGroup parameterGroups)
        {
            // Only groups whose GuiNode is table in any case, with SplitColumnsNumber set and
            // IsEnableTable true, reach the split. Every other group is searched recursively, but
            // a matching group that returns early is not searched further.
            if (!string.IsNullOrWhiteSpace(parameterGroups.GuiPluginName) 
                && parameterGroups.GuiPluginName.ToLower() == "table"
                && parameterGroups.SplitColumnsNumber.HasValue 
                && parameterGroups.IsEnableTable())
            {
                // Если декомпозиция на отдельные группы не задана, то ничего не делаем
                if (parameterGroups.TableView != ETableView.AsTableMultipleChildNodes)
                    return;
                // Если список групп < "Порогового значения", то ничего не делаем
                // иначе таблица строится как дентрический список и большое кол-во групп вызывает тормоза при открытии
                if (EnableTableAsCombobox(parameterGroups))
                    return;
                var groupCount = parameterGroups.InternalChildGroups.Count;
                // A group needs at least SplitColumnsNumber child groups. For example, 3 columns
                // with SplitColumnsNumber 4 throw, and the layout comes out null.
                if (groupCount < parameterGroups.SplitColumnsNumber.Value)
                {
                    throw new InvalidOperationException("Ошибка разбиения столбцов таблицы на группы. Количество столбцов меньше числа разбиения (атрибут SplitColumnsNumber)");
                }

                // New groups are inserted at the original group's position in its parent, which
                // keeps the order of siblings.
                int curPos = parameterGroups.InternalParentGroup.InternalChildGroups.IndexOf(parameterGroups);
                // For example, 10 child groups with SplitColumnsNumber 4 give groups 1-4, 5-8 and
                // 9-10. With 9 children, the last group holds only 9.
                for (int i = 0; i < groupCount; i += parameterGroups.SplitColumnsNumber.Value)
                {
                    int numberFrom = (i + 1);
                    int numberTo = (i + parameterGroups.SplitColumnsNumber.Value);

                    if (parameterGroups.InternalChildGroups.Count < numberTo)
                        numberTo = parameterGroups.InternalChildGroups.Count;

                    var tableNode = new XmlParameterGroup();
                    // A chunk of one gives names like 'Name 9' and tags like 'Tag_9'; larger
                    // chunks give 'Name 1-4' and 'Tag_1_4'.
                    if (numberFrom == numberTo)
                    {
                        tableNode.Name = $"{parameterGroups.Name} {numberFrom}";
                        tableNode.Tag = $"{parameterGroups.Tag}_{numberFrom}";
                    }
                    else
                    {
                        tableNode.Name = $"{parameterGroups.Name} {numberFrom}-{numberTo}";
                        tableNode.Tag = $"{parameterGroups.Tag}_{numberFrom}_{numberTo}";
                    }

                    tableNode.Description = parameterGroups.Description + " (" + tableNode.Name + ")";
                    // The new group copies the original's display and access settings but not
                    // SplitColumnsNumber, so it is not split again when it is visited later.
                    tableNode.GuiPluginName = parameterGroups.GuiPluginName;
                    tableNode.TableView = parameterGroups.TableView;
                    tableNode.InternalParentGroup = parameterGroups.InternalParentGroup;
                    tableNode.DisplayMode = parameterGroups.DisplayMode;
                    tableNode.IsRefreshing = parameterGroups.IsRefreshing;
                    tableNode.IsPrivateWriteAccess = parameterGroups.IsPrivateWriteAccess;
                    tableNode.FirmWareAvailabilityChecker = parameterGroups.FirmWareAvailabilityChecker;
                    tableNode.Address = parameterGroups.Address;
                    tableNode.Length = parameterGroups.Length;
                    tableNode.IsPrivateVisibleOnly = parameterGroups.IsPrivateVisibleOnly;
                    tableNode.SkipGlobalCommands = parameterGroups.SkipGlobalCommands;
                    tableNode.InternalCommands = parameterGroups.InternalCommands;

                    // j covers at most SplitColumnsNumber positions, and the Count check stops at
                    // the end of the last, shorter chunk.
                    for (int j = i; j < i + parameterGroups.SplitColumnsNumber.Value; j++)
                    {
                        if (parameterGroups.InternalChildGroups.Count > j)
                        {
                            tableNode.InternalChildGroups.Add(parameterGroups.InternalChildGroups[j]);
                        }
                    }
                    // Each insert before the original pushes it one place to the right; the
                    // original is removed once all chunks are in.
                    parameterGroups.InternalParentGroup.InternalChildGroups.Insert(curPos, tableNode);
                    curPos++;
                }
                
                parameterGroups.InternalParentGroup.InternalChildGroups.Remove(parameterGroups);
            }
            else
            {
                // Indexes are used because a child's split changes this list: the child is
                // replaced by its chunks, and the loop then visits those chunks, which only
                // recurse into their children.
                for (int i = 0; i < parameterGroups.InternalChildGroups.Count; i++)
                {
                    var curParameterGroup = (XmlParameterGroup) parameterGroups.InternalChildGroups[i];
                    SplitColumnTableGuiNodeIfRequired(curParameterGroup);
                }
            }
        }

        /// <summary>
        /// Метод отмечает все указанные в firmWareTagName параметры как FirmWareParameter
        /// </summary>
        /// <param name="configurationResult">Экземпляр конфигурции модуля</param>
        private static void SetFirmWareParameters(ModuleConfiguration configurationResult)
        {
            // Nothing is marked when FirmWareTagName is blank.
            if (string.IsNullOrWhiteSpace(configurationResult.InternalFirmwareTagName))
            {
                return;
            }

            // For example, ' Ver ; Build;' yields Ver, Build and an empty entry, which the loop
            // skips.
            IEnumerable<string> firmwareTagNames = configurationResult
                .InternalFirmwareTagName.Trim(' ').Split(';')
                .Select(x => x.Trim(' '));

            var firmwareTags = firmwareTagNames.ToList();
            if (!firmwareTags.Any())
            {
                return;
            }

            // Every parameter in the tree is searched.
            var parameters = configurationResult.ParametersGroup.GetAllParametersFromParameterGroup();

            foreach (var versionParameterTag in firmwareTags)
            {
                if (string.IsNullOrWhiteSpace(versionParameterTag))
                {
                    continue;
                }

                // Tags match with case ignored under the current culture. The first match is
                // taken, and unknown tags are skipped.
                IParameter parameter = parameters.FirstOrDefault(
                    x => string.Equals(x.Tag, versionParameterTag, StringComparison.CurrentCultureIgnoreCase));

                if (parameter == null)
                {
                    continue;
                }

                // The list is created at the first match only, so it stays null when no tag
                // matches.
                if (configurationResult.InternalFirmwareParameter == null)
                {
                    configurationResult.InternalFirmwareParameter = new List<XmlParameter>();
                }

                // A tag listed twice marks its parameter once.
                if (!configurationResult.InternalFirmwareParameter.Contains(parameter))
                {
                    configurationResult.InternalFirmwareParameter.Add((XmlParameter)parameter);
                }
            }
        }

        /// <summary>
        /// Метод объединяет регистры у которых одинаковый: адрес, тип, размер
        /// </summary>
        /// <param name="xmlModuleConfiguration"></param>
        private static void JoinSameRegisters(IModuleLayout xmlModuleConfiguration)
        {
            // Parameters whose registers are distinct objects with equal address, content length,
            // size and access mode end up sharing the first such parameter's register and
            // depending on that parameter.
            var parameters = xmlModuleConfiguration.ParametersGroup.GetAllParametersFromParameterGroup();
            
            // processedParameters holds the parameters not yet handled, so an earlier parameter is
            // never joined to a later one.
            var processedParameters = new List<IParameter>(parameters);

            foreach (var param in parameters)
            {
                var curRegister = param.Register;

                // Parameters that already share curRegister are excluded by the Equals check.
                var sameParameters =
                    processedParameters.FindAll(
                        x => !x.Register.Equals(curRegister) && 
                        x.Register.Address == curRegister.Address &&
                        x.Register.Content.Length == curRegister.Content.Length &&
                        x.Register.Size == curRegister.Size &&
                        x.Register.AccessMode == curRegister.AccessMode);

                processedParameters.Remove(param);

                // For example, take A, B and C with matching registers. On A's turn, B and C take
                // A's register and record A as their dependency. On the turns of B and C, the
                // others already share their register, so nothing changes.
                foreach (var equalParameter in sameParameters)
                {
                    ((XmlParameter)equalParameter).Register = curRegister;
                    ((XmlParameter)equalParameter).RegisterDependencyParameter((XmlParameter)param);
                }
            }
        }

        #endregion Private Methods
    }
}
