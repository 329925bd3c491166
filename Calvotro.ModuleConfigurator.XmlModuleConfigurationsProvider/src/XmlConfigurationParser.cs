/*
 * Builds a ModuleConfiguration from XML by moving one forward-only XmlReader through its sections:
 * data types, parameter formats, check rules, firmware versions, a tree of property categories
 * holding items, tables, arrays, commands and caches, and then saving groups and the report
 * layout. The section methods read from their section's start element to its end element, so the
 * calls follow document order. Later sections use what earlier ones filled in: items and commands
 * look up data types and formats by name and complete the check rules, and the report layout
 * searches the finished group tree. Tables and arrays parse one template and copy it with shifted
 * addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Xml;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Entities;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    /// <summary>
    /// Every member is static, so the parser keeps no per-instance state; its only shared state is
    /// the static currentColumn field, and all input comes through the reader that callers pass in.
    /// </summary>
    internal class XmlConfigurationParser
    {
        /// <summary>
        /// Holds the tag of the table column that ParseTable is copying. It is set before each
        /// column is cloned and then used as the prefix for that column's parameter tags. Being
        /// static, it is shared by all calls.
        /// </summary>
        private static string currentColumn;

        /// <summary>
        /// Parses the data types.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        public static void ParseDataTypes(XmlReader reader, ModuleConfiguration configuration)
        {
            // The loop stops on the first node named DataTypes, which is the section's end element
            // when the reader starts on its start element, or at the end of input.
            while (reader.Read() && reader.Name != "DataTypes") //Обработка тэгов <DataType>,<EnumDataType>,<UnionDataType> и <ArrayDataType> в разделе <DataTypes>
            {
                //Пропускаем нестартовые подразделы и пустые теги (Comments, AdditionalTypes, GUI, SystemTypes,
                //если файл был сгенерирован с помощью нашего плагина, то внутренности везде будут пустые)
                if (!reader.IsStartElement()) continue;
                //Читаем атрибут Name, который есть практически у любого элемента, и завершаем обработку элемента, если атрибут отсутствует
                string name = reader.GetAttribute("Name");
                // The nameless check comes before BaseType is read, so unnamed nodes never reach
                // the required-BaseType rule below.
                if (String.IsNullOrEmpty(name)) continue;
                //Получаем атрибуты BaseType и GuiCell, которые есть у некоторых элементов
                EBaseType baseType = (EBaseType)Enum.Parse(typeof(EBaseType), reader.GetAttribute("BaseType") ?? throw new System.InvalidOperationException($"BaseType of [{name}] is null."));
                // GuiCell is optional and stays null when absent. DataType and ArrayDataType
                // receive it as is, while the enum and union branches pick a constructor without
                // it when it is empty.
                string guiCell = reader.GetAttribute("GuiCell");
                switch (reader.Name)
                {
                    case "DataType":
                        //Обрабатываем <DataType>
                        configuration.InternalDataTypesDict.Add(name, new DataType(baseType, guiCell));
                        break;
                    case "EnumDataType": //Обрабатываем <EnumDataType>
                        EnumDataType enumDataType = !String.IsNullOrEmpty(guiCell) ? new EnumDataType(baseType, guiCell) : new EnumDataType(baseType);
                        //Читаем значения побитовых полей, если они есть
                        string bitOffset = reader.GetAttribute("BitOffset");
                        string bitLength = reader.GetAttribute("BitLength");
                        // Bit placement is set only when both attributes are present. byte.Parse
                        // throws for values outside 0–255, so an offset of 300 fails the whole
                        // parse.
                        if (!String.IsNullOrEmpty(bitOffset) && !String.IsNullOrEmpty(bitLength))
                        {
                            enumDataType.BitOffset = byte.Parse(bitOffset);
                            enumDataType.BitLength = byte.Parse(bitLength);
                        }
                        //Если здесь есть интерпретаторы бит, то обрабатываем их (В DataTypes их нет, но чтобы этот метод можно было использовать и для обработки Fields - ну и мало ли)                  
                        if (reader.ReadToDescendant("Enums")) ParseEnums(reader, enumDataType);
                        configuration.InternalDataTypesDict.Add(name, enumDataType);
                        break;
                    case "UnionDataType": //Обрабатываем <UnionDataType>
                        UnionDataType unionDataType = !String.IsNullOrEmpty(guiCell) ? new UnionDataType(baseType, guiCell) : new UnionDataType(baseType);
                        // ParseFields consumes everything up to this union's end element, so the
                        // outer loop never sees the union's Field children as data types.
                        ParseFields(reader, unionDataType);
                        configuration.InternalDataTypesDict.Add(name, unionDataType);
                        break;
                    case "ArrayDataType": //Обрабатываем <ArrayDataType>
                        // Length goes through ParseHexOrDecValue, so "0x10" and "16" both give 16
                        // elements.
                        configuration.InternalDataTypesDict.Add(name, new ArrayDataType(baseType, (ushort)ParseHexOrDecValue(reader.GetAttribute("Length")), guiCell));
                        break;
                    default: //О-о-о, неизвестный тег - пропускаем
                        break;
                }
            }
        }
        /// <summary>
        /// Parses the fields.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="type">The type.</param>
        public static void ParseFields(XmlReader reader, UnionDataType type)
        {
            // Reads up to the first UnionDataType end element. Each Field start element becomes
            // one named bit interpreter added to the union.
            while (reader.Read() && reader.Name != "UnionDataType") //Обработка тэгов <Field> в разделе <UnionDataType>
            {
                if (!reader.IsStartElement("Field")) continue;
                //Читаем атрибуты Name, Description и GuiType
                string name = reader.GetAttribute("Name") ?? throw new System.InvalidOperationException("Field  is null.");
                string description = reader.GetAttribute("Description");
                string guiType = reader.GetAttribute("GuiType");
                //Ищем интерпретатор бит
                reader.ReadToDescendant("BitsInterp");
                //Создаем EnumDataType, обрабатываем его как интепретатор бит и добавляем в UnionDataType
                EnumDataType bitsInterp = new EnumDataType(type.BaseType, guiType);
                // The interpreter inherits the union's base type and takes the field's GuiType as
                // its GUI cell. As with EnumDataType, the bit placement is set only when both
                // offset and length are present.
                string topBitOffset = reader.GetAttribute("BitOffset");
                string topBitLength = reader.GetAttribute("BitLength");
                if (!String.IsNullOrEmpty(topBitOffset) && !String.IsNullOrEmpty(topBitLength))
                {
                    bitsInterp.BitOffset = byte.Parse(topBitOffset);
                    bitsInterp.BitLength = byte.Parse(topBitLength);
                }
                bitsInterp.Description = description;
                // Collects the EnumValue children up to the BitsInterp end element. For example,
                // <EnumValue Value="0x3">Ready</EnumValue> adds the value 3 with the text Ready.
                while (reader.Read() && reader.Name != "BitsInterp")
                {
                    if (!reader.IsStartElement("EnumValue")) continue;
                    string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");
                    // Value and FirmWareVisibility are read before ReadString, because ReadString
                    // moves the reader past the element's text onto its end tag, where the
                    // attributes can no longer be read.
                    bitsInterp.Add((uint)ParseHexOrDecValue(reader.GetAttribute("Value")), reader.ReadString(), firmWareVisibility);
                }
                // The field name is the key in the union, and its interpreter carries the
                // Description read from the Field element.
                type.Add(name, bitsInterp);
            }
        }
        /// <summary>
        /// Parses the enums.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="type">The type.</param>
        public static void ParseEnums(XmlReader reader, EnumDataType type)
        {
            // Reads up to the Enums end element. Each EnumValue gives a numeric key, hex or
            // decimal, its text and an optional firmware visibility string.
            while (reader.Read() && reader.Name != "Enums")
            {
                if (!reader.IsStartElement("EnumValue")) continue;
                string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");
                // Attributes are read before ReadString, since ReadString moves the reader off the
                // start element.
                type.Add((uint)ParseHexOrDecValue(reader.GetAttribute("Value")), reader.ReadString(), firmWareVisibility);
            }
        }
        /// <summary>
        /// Parses the parameter formats.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        public static void ParseParameterFormats(XmlReader reader, ModuleConfiguration configuration)
        {
            // Reads up to the ParameterFormats end element. Each named ParameterFormat is
            // registered under its Name, so Items can refer to it later through their Format
            // attribute.
            while (reader.Read() && reader.Name != "ParameterFormats")
            {
                if (!reader.IsStartElement("ParameterFormat")) continue;
                string name = reader.GetAttribute("Name");
                // For an unnamed format, ParseParameterFormat is not called, so its child elements
                // are visited by this loop and skipped as non-ParameterFormat nodes.
                if (!String.IsNullOrEmpty(name)) configuration.InternalFormatMeasuresDict.Add(name, ParseParameterFormat(reader));
            }
        }
        /// <summary>
        /// Parses the rules for the program check
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        public static void ParseCheckRules(XmlReader reader, ModuleConfiguration configuration)
        {
            // Reads up to the DeviceCheck end element. Each rule keeps only TagName, Value and
            // Condition here; ParseParameter later fills in its register, value type and format
            // when an Item with the same Tag is parsed.
            while (reader.Read() && reader.Name != "DeviceCheck")
            {
                if (reader.IsStartElement("CheckRule"))
                {
                    string tagName = reader.GetAttribute("TagName");
                    string value = reader.GetAttribute("Value");
                    string condition = reader.GetAttribute("Condition");
                    configuration.InternalXmlRules.Add(new XmlRuleParameter(tagName, value, condition));
                }
            }
        }
        /// <summary>
        /// Parses the firmware versions.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        public static void ParseFirmWareVersions(XmlReader reader, ModuleConfiguration configuration)
        {
            while (reader.Read() && reader.Name != "FirmWareVersions")
            {
                if (reader.IsStartElement("VersionItem"))
                {
                    // Number is required: ushort.Parse throws if it is missing, not numeric or
                    // above 65535.
                    ushort number = ushort.Parse(reader.GetAttribute("Number"));
                    string title = reader.GetAttribute("Title");
                    // A zero number is skipped entirely, whatever its title.
                    if (number == 0)
                        continue;
                    // Only an empty title is replaced; a missing Title attribute leaves the title
                    // null.
                    if (title != null && title.Length == 0)
                    {
                        // The title is formed from the number divided by 100, with one or two
                        // decimals, for example 123 gives "1.23", 120 gives "1.2" and 100 gives
                        // "1.0". Replacing the comma keeps a dot in cultures whose decimal
                        // separator is a comma.
                        title = (number / 100.0).ToString("#0.0#").Replace(',', '.');
                    }
                    configuration.InternalFirmwareVersions.Add(new XmlFirmwareVersion(title, number));
                }
            }
        }
        /// <summary>
        /// Parses the parameter format.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        public static XmlFormatMeasure ParseParameterFormat(XmlReader reader)
        {
            // Returns null without moving the reader when it is not on a ParameterFormat start
            // element.
            XmlFormatMeasure format = null;
            if (reader.IsStartElement("ParameterFormat"))
            {
                string tag = reader.Name;
                format = new XmlFormatMeasure();
                // Steps into the first child. Each child is expected to be a simple element whose
                // name matches a public property of XmlFormatMeasure.
                reader.Read();
                // ReadElementContentAsObject moves past each child's end element, so the loop ends
                // when the reader reaches the ParameterFormat end element, whose name was saved in
                // tag.
                while (reader.Name != tag)
                {
                    string name = reader.Name;
                    // Without a schema the content comes back as a string, which is converted to
                    // the property type below.
                    object @object = reader.ReadElementContentAsObject();
                    PropertyInfo propertyInfo = format.GetType().GetProperty(name);
                    Type type = propertyInfo.PropertyType;
                    // A Nullable property is converted to its underlying type, so a child
                    // <Digits>2</Digits> on an int? property is stored as the int 2.
                    var targetType = Nullable.GetUnderlyingType(type);
                    targetType = targetType ?? type;
                    propertyInfo.SetValue(format, Convert.ChangeType(@object, targetType), null);
                }
            }
            return format;
        }
        /// <summary>
        /// Parses the property category.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="group">The group.</param>
        public static void ParsePropertyCategory(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // The loop goes on past nested PropertyCategory start elements and stops only on a
            // PropertyCategory end element. Each nested category consumes its own end element
            // through recursion, so the end element reached here is the one that closes the
            // current category.
            while (reader.Read() && (reader.IsStartElement() || reader.Name != "PropertyCategory")) //Обработка тэгов <PropertyCategory> в разделе <Configuration»
            {
                if (!reader.IsStartElement()) continue;
                switch (reader.Name)
                {
                    case "PropertyCategory":
                        // Nested categories require the SkipGlobalCommands, DisplayMode, TableView
                        // and SplitColumnsView attributes, and the three enums are parsed ignoring
                        // case. SplitColumnsNumber and ColumnWidth may be blank, which gives null.
                        XmlParameterGroup parameterGroup = new XmlParameterGroup()
                        {
                            FirmWareAvailabilityChecker = new AvailabilityChecker(reader.GetAttribute("FirmWareVisibility")),
                            Name = reader.GetAttribute("Title"),
                            Tag = reader.GetAttribute("Tag"),
                            SkipGlobalCommands = bool.Parse(reader.GetAttribute("SkipGlobalCommands")),
                            DisplayMode = (EDisplayMode)Enum.Parse(typeof(EDisplayMode), reader.GetAttribute("DisplayMode"), true),
                            GuiPluginName = reader.GetAttribute("GuiNode"),
                            TableView = (ETableView)Enum.Parse(typeof(ETableView), reader.GetAttribute("TableView"), true),
                            SplitColumnsNumber = String.IsNullOrWhiteSpace(reader.GetAttribute("SplitColumnsNumber")) ? null : (int?)int.Parse(reader.GetAttribute("SplitColumnsNumber")),
                            ColumnWidth = String.IsNullOrWhiteSpace(reader.GetAttribute("ColumnWidth")) ? null : (int?)int.Parse(reader.GetAttribute("ColumnWidth")),
                            SplitColumnsView = (ESplitColumnsView)Enum.Parse(typeof(ESplitColumnsView), reader.GetAttribute("SplitColumnsView"), true)
                        };
                        // PCVisible and PrivateVisibleOnly are required, and bool.Parse throws if
                        // either is missing.
                        bool isVisible = bool.Parse(reader.GetAttribute("PCVisible"));
                        // A parent with private write access passes it on, and the conditional
                        // operator then skips the child's PrivateWriteAccess attribute, which is
                        // read only when the parent flag is false. Refresh is handled the same
                        // way.
                        parameterGroup.IsPrivateWriteAccess = group.IsPrivateWriteAccess ? group.IsPrivateWriteAccess : bool.Parse(reader.GetAttribute("PrivateWriteAccess"));
                        parameterGroup.IsPrivateVisibleOnly = bool.Parse(reader.GetAttribute("PrivateVisibleOnly"));
                        parameterGroup.IsRefreshing = group.IsRefreshing ? group.IsRefreshing : bool.Parse(reader.GetAttribute("Refresh"));

                        if (parameterGroup.IsPrivateWriteAccess)
                        {
                            foreach (IParameter parameter in parameterGroup.Parameters)
                            {
                                ((XmlParameter)parameter).IsPrivateWriteAccess = true;
                            }
                        }

                        // A hidden category is still parsed by the recursion below, so its content
                        // is consumed from the reader, but it never joins the tree.
                        if (isVisible) group.InternalChildGroups.Add(parameterGroup);
                        // The recursion reads up to this category's end element and fills its
                        // items, tables, arrays, commands and caches.
                        ParsePropertyCategory(reader, configuration, parameterGroup);

                        // This runs after the recursion, because the parameters of the whole
                        // subtree have to exist before refresh is pushed down to them.
                        if (parameterGroup.IsRefreshing)
                        {
                            InheritRefreshingParams(parameterGroup);
                        }
                        break;
                    // Tables, structs and arrays add to the current group, while commands and
                    // caches attach directly to it.
                    case "PropertyTable":
                        ParseTable(reader, configuration, group);
                        break;
                    case "PropertyStruct":
                        ParseStruct(reader, configuration, group, false);
                        break;
                    case "PropertyArray":
                        ParseArray(reader, configuration, group);
                        break;
                    case "Commands":
                        ParseCommands(reader, configuration, group);
                        break;
                    case "Caches":
                        ParseCaches(reader, group);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Propagating down Refreshing tag from parent group to its children
        /// </summary>
        /// <param name="group">parameter group</param>
        public static void InheritRefreshingParams(IParameterGroup group)
        {
            // Every parameter is cast to XmlParameter, so this only works for trees built by this
            // parser. The method marks every parameter in the group and in all descendant groups
            // as refreshing.
            foreach (IParameter param in group.Parameters)
            {
                ((XmlParameter)param).IsRefreshing = true;
            }
            foreach (IParameterGroup subgroup in group.ChildGroups)
            {
                InheritRefreshingParams(subgroup);
            }
        }

        /// <summary>
        /// Parses the table.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="group">The group.</param>
        public static void ParseTable(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Returns without reading anything when the reader is not on a PropertyTable start
            // element.
            if (!reader.IsStartElement("PropertyTable")) return;
            string name = reader.GetAttribute("Title");
            string tag = reader.GetAttribute("Tag");
            string guiPluginName = reader.GetAttribute("GuiNode");
            // TableView, SplitColumnsView and Refresh are required. SplitColumnsNumber and
            // ColumnWidth may be blank, which gives null.
            ETableView tableView = (ETableView)Enum.Parse(typeof(ETableView), reader.GetAttribute("TableView"), true);
            int? splitColumnsNumber = String.IsNullOrWhiteSpace(reader.GetAttribute("SplitColumnsNumber")) ? null : (int?)int.Parse(reader.GetAttribute("SplitColumnsNumber"));
            ESplitColumnsView splitColumnsView = (ESplitColumnsView)Enum.Parse(typeof(ESplitColumnsView), reader.GetAttribute("SplitColumnsView"), true);
            int? columnWidth = String.IsNullOrWhiteSpace(reader.GetAttribute("ColumnWidth")) ? null : (int?)int.Parse(reader.GetAttribute("ColumnWidth"));
            string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");
            bool refreshing = bool.Parse(reader.GetAttribute("Refresh"));
            XmlParameterGroup parentGroup;
            // An untitled table adds its columns straight to the given group. A titled table gets
            // its own child group, which inherits the parent's DisplayMode and Address and takes
            // the table's refresh and view settings.
            if (String.IsNullOrEmpty(name))
            {
                parentGroup = group;
            }
            else
            {
                parentGroup = new XmlParameterGroup
                {
                    Name = name,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility),
                    DisplayMode = group.DisplayMode,
                    Tag = tag,
                    IsRefreshing = refreshing,
                    GuiPluginName = guiPluginName,
                    TableView = tableView,
                    SplitColumnsNumber = splitColumnsNumber,
                    ColumnWidth = columnWidth,
                    SplitColumnsView = splitColumnsView
                };
                if (group.Address != null)
                {
                    parentGroup.Address = group.Address;
                }
                group.InternalChildGroups.Add(parentGroup);
            }
            List<string> columnsNames = new List<string>();
            List<string> structsTags = new List<string>();
            List<ushort> structsOffsets = new List<ushort>();
            // Each node read before the StructItem is taken as a column definition: its ColumnName
            // and Tag, and its Address offset, which must be present for ParseHexValue.
            while (reader.Read() && reader.Name != "StructItem")
            {
                columnsNames.Add(reader.GetAttribute("ColumnName"));
                structsTags.Add(reader.GetAttribute("Tag"));
                // The column address is always read as hex, so "20" and "0x20" both give offset
                // 32.
                structsOffsets.Add((ushort)ParseHexValue(reader.GetAttribute("Address")));
            }
            // If the input ends before a StructItem is found, the table gets no columns.
            if (!reader.IsStartElement("StructItem")) return;
            // The StructItem is parsed once as a template that is not attached to any group.
            // Because group is its root, the template's addresses already include group.Address.
            XmlParameterGroup groupTemplate = ParseStruct(reader, configuration, group, true);
            // The id is raised once per table, so every column of this table shares the same
            // TableId.
            configuration.NTableLastId++;
            for (int i = 0; i < columnsNames.Count; i++)
            {
                // Set before cloning so that the tag prefixing below uses this column's tag.
                currentColumn = structsTags[i];
                // Every register in the template subtree is shifted by the column offset; for
                // example, a template parameter at 0x04 in a column at 0x20 becomes 0x24.
                XmlParameterGroup params1 = CloneStruct(configuration, groupTemplate, structsOffsets[i], structsTags[i]);
                params1.Tag = structsTags[i];
                params1.IsRefreshing = refreshing;
                params1.Name = columnsNames[i];
                params1.TableId = configuration.NTableLastId;
                params1.FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility);

                // In FixedColumns mode, or when a GuiNode is given, every parameter in the
                // column's subtree gets the column tag as a prefix, so column Ch1 and tag Gain
                // give Ch1.Gain. Its refresh flag is then taken from the group that holds the
                // columns.
                if (parentGroup.DisplayMode == EDisplayMode.FixedColumns || guiPluginName != null)
                {
                    foreach (IParameter childParameter in GetAllParameters(params1))
                    {
                        ((XmlParameter)childParameter).Tag = currentColumn + "." + childParameter.Tag;
                        ((XmlParameter)childParameter).IsRefreshing = parentGroup.IsRefreshing;
                    }
                }
                
                parentGroup.InternalChildGroups.Add(params1);
            }
        }

        /// <summary>
        /// Returns the parameters of the group and all its descendants, depth first, with each
        /// group's own parameters coming before those of its children.
        /// </summary>
        private static IEnumerable<IParameter> GetAllParameters(IParameterGroup group)
        {
            List<IParameter> parameters = new List<IParameter>();

            PullParametersFromGroup(group, parameters);

            return parameters;
        }

        /// <summary>
        /// Parses the separator.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="group">The group.</param>
        public static void ParseSeparator(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Creates no parameter and does not move the reader. The separator is stored on the
            // group so that the Items parsed after it in that group take its Header as their
            // SeparatorGroupName.
            string header = reader.GetAttribute("Header");
            string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");
            var separator = new Separator
            {
                GroupName = header,
                FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility)
            };
            group.LastSeparator = separator;
        }
        private static void PullParametersFromGroup(IParameterGroup group, List<IParameter> parameters)
        {
            // Adds the group's own parameters before recursing into its child groups, which sets
            // the depth-first order that GetAllParameters returns.
            parameters.AddRange(group.Parameters);
            foreach (IParameterGroup childGroup in group.ChildGroups)
            {
                PullParametersFromGroup(childGroup, parameters);
            }
        }
        /// <summary>
        /// Parses the parameter.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="group">The group.</param>
        /// <returns></returns>
        public static XmlParameter ParseParameter(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Returns null when the reader is not on a start element or Visible is false; Visible
            // is required. A hidden Item leaves the reader on its start tag, so the caller's loop
            // walks through its children and ignores them.
            XmlParameter parameter = null;
            if (reader.IsStartElement() && bool.Parse(reader.GetAttribute("Visible")))
            {
                // Refresh, ImmediateWrite and PrivateWriteAccess are required, and bool.Parse
                // throws if any of them is missing.
                bool isRefreshing = bool.Parse(reader.GetAttribute("Refresh"));
                bool immediateWrite = bool.Parse(reader.GetAttribute("ImmediateWrite"));
                bool isPrivateWriteAccess = bool.Parse(reader.GetAttribute("PrivateWriteAccess"));
                string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");
                IFormatMeasure formatMeasure = null;
                // A Format name must already be registered by ParseParameterFormats, otherwise an
                // InvalidOperationException is thrown. MoveToAttribute leaves the reader on the
                // attribute node until ReadToFollowing moves on.
                if (reader.MoveToAttribute("Format"))
                {
                    var formatName = reader.Value;
                    if (!configuration.InternalFormatMeasuresDict.ContainsKey(formatName))
                        throw new InvalidOperationException( "Формат '" + formatName + "' не объявлен");
                    formatMeasure = configuration.InternalFormatMeasuresDict[formatName];
                }
                // Name is a required child. ReadElementString leaves the reader on the node after
                // the Name end tag, so Tag is recognized only if it comes directly after Name.
                reader.ReadToFollowing("Name");
                string parameterName = reader.ReadElementString("Name");
                string tag = null;
                bool isRules = false;
                if (reader.IsStartElement("Tag"))
                {
                    tag = reader.ReadElementString("Tag");
                    // Marks the item as a rule target when any check rule has exactly this tag.
                    if (configuration.RulesParameters.Select(x => x.TagName == tag).Any(i => i))
                    {
                        isRules = true;
                    }
                }
            
                // Address, AccessMode and Type are read from the element that follows Name (and
                // Tag, if present), not from the Item element itself.
                string address = reader.GetAttribute("Address");
                ushort parameterAddress = (ushort)ParseHexValue(address);
                // Item addresses are relative to the group: with a group address of 0x100, Address
                // "0x04" gives register 0x104.
                if (group.Address != null)
                {
                    parameterAddress = (ushort)(parameterAddress + group.Address);
                }
                ERegisterAccessMode accessMode = (ERegisterAccessMode)Enum.Parse(typeof(ERegisterAccessMode), reader.GetAttribute("AccessMode"));
                string dataTypeName = reader.GetAttribute("Type");
                // Type must name a data type declared in DataTypes, otherwise an
                // InvalidOperationException is thrown. The register size is that type's byte
                // length.
                if (!configuration.InternalDataTypesDict.ContainsKey(dataTypeName))
                    throw new InvalidOperationException("Тип данных '" + dataTypeName + "' не объявлен");
                IDataType dataType = configuration.InternalDataTypesDict[dataTypeName];
                uint parameterSize = dataType.GetByteLength();
                
                string parameterDescription = null;
                string parameterAdditionalInfo = null;
                // Steps past the register element, so Description and AdditionalInfo are read only
                // when they follow it in that order.
                reader.Read();
                if (reader.IsStartElement("Description"))
                    parameterDescription = reader.ReadElementString("Description");
                if (reader.IsStartElement("AdditionalInfo"))
                    parameterAdditionalInfo = reader.ReadInnerXml();
                if (isRules)
                {
                    // Only the first rule with this tag is updated; it gets the same register,
                    // base type and format as the parameter.
                    int index = configuration.InternalXmlRules.IndexOf(configuration.InternalXmlRules.Where(x => x.TagName == tag).FirstOrDefault());
                    configuration.InternalXmlRules[index].Register = new XmlRegister(parameterAddress, (int)parameterSize, accessMode);
                    configuration.InternalXmlRules[index].ValueType = dataType.BaseType;
                    configuration.InternalXmlRules[index].ValueFormat = formatMeasure;
                }
                parameter = new XmlParameter
                {
                    Name = parameterName,
                    Tag = tag,
                    Register = new XmlRegister(parameterAddress, (int)parameterSize, accessMode),
                    Format = formatMeasure,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility),
                    DataType = dataType,
                    AdditionalInfo = parameterAdditionalInfo,
                    Description = parameterDescription,
                    IsRefreshing = isRefreshing,
                    IsPrivateWriteAccess = isPrivateWriteAccess,
                    ImmediateWrite = immediateWrite
                };
                // The tag is trimmed of spaces and upper-cased before being compared. The alarm
                // tag name is compared as stored, so it matches only if it is already in that
                // form, while the module number tag name is normalized the same way before
                // comparing.
                string formatedTag = tag?.Trim(' ').ToUpper();
                if (formatedTag == configuration.InternalAlarmLogicTagName)
                {
                    configuration.InternalAlarmLogicParameter = parameter;
                }
                if (formatedTag == (configuration.InternalModuleNumberTagName.Trim(' ').ToUpper()))
                {
                    configuration.InternalModuleNumberParameter = parameter;
                }
                // The item inherits the most recent Separator seen in its group, or in the group
                // it copied LastSeparator from.
                if (group.LastSeparator != null)
                {
                    parameter.SeparatorGroupName = group.LastSeparator.GroupName;
                }
            }
            return parameter;
        }
        /// <summary>
        /// Clones the struct.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="groupTemplate">The group template.</param>
        /// <param name="uOffset">The u offset.</param>
        /// <param name="strTag">The string tag.</param>
        /// <returns></returns>
        public static XmlParameterGroup CloneStruct(ModuleConfiguration configuration, XmlParameterGroup groupTemplate, ushort uOffset, string strTag)
        {
            // Makes a deep copy of a struct template in which every group and parameter address is
            // moved by uOffset. The checker, data type and format objects are assigned to the
            // copies rather than rebuilt.
            XmlParameterGroup groupClone = new XmlParameterGroup
            {
                Name = groupTemplate.Name,
                Tag = groupTemplate.Tag,
                SkipGlobalCommands = groupTemplate.SkipGlobalCommands,
                FirmWareAvailabilityChecker = groupTemplate.FirmWareAvailabilityChecker
            };
            if (groupTemplate.Address != null)
            {
                // Convert.ToUInt16 throws OverflowException if the shifted address goes above
                // 65535.
                groupClone.Address = Convert.ToUInt16(groupTemplate.Address + uOffset);
            }
            if (groupTemplate.Length != null)
            {
                groupClone.Length = groupTemplate.Length;
            }
            groupClone.IsRefreshing = groupTemplate.IsRefreshing;
            // The copies carry IsPrivateWriteAccess from the template.
            for (int i = 0; i < groupTemplate.InternalParameters.Count; i++)
            {
                // Each copied register keeps its size and access mode and is moved by the offset;
                // with template 0x10 and offset 0x40, the copy is at 0x50.
                XmlParameter parameter = new XmlParameter
                {
                    Name = groupTemplate.InternalParameters[i].Name,
                    Tag = groupTemplate.InternalParameters[i].Tag,
                    Description = groupTemplate.InternalParameters[i].Description,
                    Register = new XmlRegister(Convert.ToInt32(groupTemplate.InternalParameters[i].Register.Address + uOffset), groupTemplate.InternalParameters[i].Register.Size, groupTemplate.InternalParameters[i].Register.AccessMode),
                    AdditionalInfo = groupTemplate.InternalParameters[i].AdditionalInfo,
                    IsRefreshing = groupTemplate.InternalParameters[i].IsRefreshing,
                    DataType = groupTemplate.InternalParameters[i].DataType,
                    FirmWareAvailabilityChecker = groupTemplate.InternalParameters[i].FirmWareAvailabilityChecker,
                    Format = groupTemplate.InternalParameters[i].Format,
                    SeparatorGroupName = groupTemplate.InternalParameters[i].SeparatorGroupName,
                    ImmediateWrite = groupTemplate.InternalParameters[i].ImmediateWrite,
                    IsPrivateWriteAccess = groupTemplate.InternalParameters[i].IsPrivateWriteAccess
                };
                groupClone.InternalParameters.Add(parameter);
            }
            // Child groups get the same offset, because their template addresses are already
            // absolute rather than relative to this group.
            foreach (XmlParameterGroup @object in groupTemplate.InternalChildGroups)
            {
                XmlParameterGroup childGroup = @object;
                groupClone.InternalChildGroups.Add(CloneStruct(configuration, childGroup, uOffset, childGroup.Tag));
            }
            return groupClone;
        }

        /// <summary>
        /// Parses the struct.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="groupRoot">The group root.</param>
        /// <param name="isTemplate">if set to <c>true</c> [is template].</param>
        /// <returns></returns>
        public static XmlParameterGroup ParseStruct(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup groupRoot, bool isTemplate)
        {
            // Returns null when the reader is not on a start element. Both PropertyStruct and
            // StructItem elements are handled here.
            XmlParameterGroup parameterGroup = null;
            if (reader.IsStartElement())
            {
                // The element's own name is saved, so the loop below can find the matching end
                // element.
                string tag = reader.Name;
                parameterGroup = new XmlParameterGroup
                {
                    Name = reader.GetAttribute("Title"),
                    Tag = reader.GetAttribute("Tag"),
                    FirmWareAvailabilityChecker = new AvailabilityChecker(reader.GetAttribute("FirmWareVisibility")),
                };
                // Address is always read as hex, while Length may be hex or decimal.
                if (reader.MoveToAttribute("Address"))
                {
                    parameterGroup.Address = ParseHexValue(reader.Value);
                }
                if (reader.MoveToAttribute("Length"))
                {
                    parameterGroup.Length = ParseHexOrDecValue(reader.Value);
                }
                // Struct addresses are relative to the root: a root at 0x100 and Address 0x20 give
                // 0x120, and a struct with no Address takes the root's address.
                if (groupRoot.Address != null)
                {
                    parameterGroup.Address = parameterGroup.Address != null ? parameterGroup.Address + groupRoot.Address : groupRoot.Address;
                }
                parameterGroup.GuiPluginName = reader.GetAttribute("GuiNode");
                // TableView is required and parsed ignoring case.
                parameterGroup.TableView = (ETableView)Enum.Parse(typeof(ETableView), reader.GetAttribute("TableView"), true);
                string splitColumnsNumberString = reader.GetAttribute("SplitColumnsNumber");
                parameterGroup.SplitColumnsNumber = String.IsNullOrWhiteSpace(splitColumnsNumberString) ? null : (int?)int.Parse(splitColumnsNumberString);
                string columnWidthString = reader.GetAttribute("ColumnWidth");
                parameterGroup.ColumnWidth = String.IsNullOrWhiteSpace(columnWidthString) ? null : (int?)int.Parse(columnWidthString);
                // The refresh flag, private write access and current separator come from the
                // enclosing group.
                parameterGroup.IsRefreshing = groupRoot.IsRefreshing;
                parameterGroup.IsPrivateWriteAccess = groupRoot.IsPrivateWriteAccess;
                parameterGroup.LastSeparator = groupRoot.LastSeparator;
                // As in ParsePropertyCategory, nested start elements with the same name do not
                // stop the loop, and nested StructItems consume their own end elements through
                // recursion.
                while (reader.Read() && (reader.IsStartElement() || reader.Name != tag))
                {
                    if (!reader.IsStartElement()) continue;
                    switch (reader.Name)
                    {
                        case "Item":
                            XmlParameter parameter = ParseParameter(reader, configuration, parameterGroup);
                            if (parameter != null)
                            {
                                parameterGroup.InternalParameters.Add(parameter);
                                // A group with private write access forces the flag on each of its
                                // visible items.
                                if (parameterGroup.IsPrivateWriteAccess)
                                {
                                    parameter.IsPrivateWriteAccess = true;
                                }
                            }
                            break;
                        case "ArrayItem":
                            ParseArray(reader, configuration, parameterGroup);
                            break;
                        case "StructItem":
                            // Clears the separator before a nested struct, so the nested struct
                            // starts without it. This group also stays without a separator until a
                            // new Separator appears.
                            parameterGroup.LastSeparator = null;
                            ParseStruct(reader, configuration, parameterGroup, false);
                            break;
                        case "Separator":
                            ParseSeparator(reader, configuration, parameterGroup);
                            break;
                        default:
                            break;
                    }
                }
                // Templates are returned unattached so that ParseTable or ParseArray can copy
                // them.
                if (!isTemplate)
                {
                    // A titled struct becomes a child group. An untitled one is flattened, and its
                    // parameters and child groups move into the root.
                    if (!string.IsNullOrEmpty(parameterGroup.Name))
                    {
                        groupRoot.InternalChildGroups.Add(parameterGroup);
                    }
                    else
                    {
                        foreach (XmlParameter childParameter in parameterGroup.InternalParameters)
                        {
                            groupRoot.InternalParameters.Add(childParameter);
                        }
                        foreach (XmlParameterGroup childGroup in parameterGroup.InternalChildGroups)
                        {
                            groupRoot.InternalChildGroups.Add(childGroup);
                        }
                    }

                }
            }
            return parameterGroup;
        }

        /// <summary>
        /// Parses the hexOrDec value
        /// </summary>
        /// <param name="sourceValue">source numeric string with 0x or decimal</param>
        /// <returns>int rep</returns>
        public static int ParseHexOrDecValue(string sourceValue)
        {
            // Any "0X" in the upper-cased text selects hex, so "0x1F" gives 31 and "31" gives 31.
            // A null argument throws NullReferenceException.
            string upper = sourceValue.ToUpper();
            if (upper.Contains("0X"))
            {
                return int.Parse(upper.Replace("0X", ""), NumberStyles.AllowHexSpecifier);
            }
            return int.Parse(sourceValue);
        }

        /// <summary>
        /// Parses the hex value.
        /// </summary>
        /// <param name="sourceValue">The source value.</param>
        /// <returns></returns>
        public static int ParseHexValue(string sourceValue)
        {
            // The input is always read as hex, with or without the prefix, so "10" gives 16, not
            // 10.
            return int.Parse(sourceValue.ToUpper().Replace("0X", ""), NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Parses the array.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="group">The group.</param>
        public static void ParseArray(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Title and Tag are optional; only Length, StartIndex and Step are needed to expand
            // the array.
            string title = reader.GetAttribute("Title");
            string tag = reader.GetAttribute("Tag");

            string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");

            XmlParameterGroup parameterGroup;
            List<XmlParameter> instances;
            // An untitled array adds its elements straight into the group's parameter list. A
            // titled array gets a child group that inherits the parent's address and its refresh
            // and private-write flags.
            if (String.IsNullOrEmpty(title))
            {
                parameterGroup = group;
                instances = group.InternalParameters;
            }
            else
            {
                parameterGroup = new XmlParameterGroup
                {
                    Name = title,
                    Tag = tag,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility)
                };
                if (group.Address != null)
                {
                    parameterGroup.Address = group.Address;
                }
                parameterGroup.IsRefreshing = group.IsRefreshing;
                parameterGroup.IsPrivateWriteAccess = group.IsPrivateWriteAccess;
                instances = parameterGroup.InternalParameters;
                group.InternalChildGroups.Add(parameterGroup);
            }
            // Length, StartIndex and Step each accept hex or decimal text.
            uint uLength = (uint)ParseHexOrDecValue(reader.GetAttribute("Length"));
            int start = ParseHexOrDecValue(reader.GetAttribute("StartIndex"));
            int step = ParseHexOrDecValue(reader.GetAttribute("Step"));
            // The template must be the very next node. Any node other than Item or StructItem
            // produces no elements.
            reader.Read();
            switch (reader.Name)
            {
                case "Item":
                    // The template is parsed once; its Name and Tag act as format strings whose
                    // {0} is filled with each element's index.
                    XmlParameter paramTemplate = ParseParameter(reader, configuration, parameterGroup);
                    // A hidden Item gives null and no elements.
                    if (paramTemplate == null)
                        break;
                    // Applies the group's private access only when the program runs protected. The
                    // copies below carry IsPrivateWriteAccess from the template.
                    if (group.IsPrivateWriteAccess && ProgramAccessLevel.IsProtected) paramTemplate.IsPrivateWriteAccess = true;
                    // Elements are packed one after another by data type size, whatever the Step.
                    // With Length 3, StartIndex 1, Step 2, Name "Ch{0}" and a 2-byte type at 0x10,
                    // this gives Ch1 at 0x10, Ch3 at 0x12 and Ch5 at 0x14.
                    uint uByteLength = paramTemplate.DataType.GetByteLength();
                    for (int i = 0; i < uLength; i++)
                    {
                        XmlParameter xmlParameter = new XmlParameter
                        {
                            Name = string.Format(paramTemplate.Name, (i * step) + start),
                            Tag = string.Format(paramTemplate.Tag, (i * step) + start),
                            Register = new XmlRegister(Convert.ToInt32(paramTemplate.Register.Address + (i * uByteLength)), (int)uByteLength, paramTemplate.Register.AccessMode),
                            Format = paramTemplate.Format,
                            FirmWareAvailabilityChecker = paramTemplate.FirmWareAvailabilityChecker,
                            DataType = paramTemplate.DataType,
                            AdditionalInfo = paramTemplate.AdditionalInfo,
                            Description = paramTemplate.Description,
                            IsRefreshing = paramTemplate.IsRefreshing,
                            SeparatorGroupName = paramTemplate.SeparatorGroupName,
                            ImmediateWrite = paramTemplate.ImmediateWrite,
                            IsPrivateWriteAccess = paramTemplate.IsPrivateWriteAccess
                        };
                        instances.Add(xmlParameter);
                    }
                    break;
                case "StructItem":
                    // The struct template uses the array's group as its root, so its addresses
                    // include that group's address.
                    XmlParameterGroup templateParameterGroup = ParseStruct(reader, configuration, parameterGroup, true);
                    // An untitled struct is flattened: each element's copied parameters go
                    // straight into the instance list. The struct's Length sets the stride;
                    // without a Length, offset stays 0.
                    if (String.IsNullOrEmpty(templateParameterGroup.Name))
                    {
                        ushort offset = 0;
                        for (int i = 0; i < uLength; i++)
                        {
                            // Only the template's direct parameters are copied. For a struct
                            // Length of 0x08, element i sits 8·i bytes above the template.
                            instances.AddRange(templateParameterGroup.Parameters.Select(templateParameter => new XmlParameter
                            {
                                Name = string.Format(templateParameter.Name, (i * step) + start),
                                Tag = string.Format(templateParameter.Tag, (i * step) + start),
                                Register = new XmlRegister(Convert.ToInt32(templateParameter.Register.Address + offset), templateParameter.Register.Size, templateParameter.Register.AccessMode),
                                Format = templateParameter.Format,
                                FirmWareAvailabilityChecker = templateParameter.FirmWareAvailabilityChecker,
                                DataType = templateParameter.DataType,
                                Description = templateParameter.Description,
                                AdditionalInfo = templateParameter.AdditionalInfo,
                                IsRefreshing = templateParameter.IsRefreshing,
                                SeparatorGroupName = templateParameter.SeparatorGroupName,
                                ImmediateWrite = templateParameter.ImmediateWrite,
                                IsPrivateWriteAccess = templateParameter.IsPrivateWriteAccess
                            }));
                            offset = Convert.ToUInt16(offset + templateParameterGroup.Length);
                        }
                        break;
                    }
                    // A titled struct array becomes one group per element, and all of them share a
                    // single new TableId.
                    configuration.NTableLastId++;
                    ushort structOffset = 0;
                    for (int i = 0; i < uLength; i++)
                    {
                        // Each element group is named by formatting the template name with
                        // i·step+start; a tag is formatted only when the template has one.
                        XmlParameterGroup structGroup = new XmlParameterGroup
                        {
                            Name = string.Format(templateParameterGroup.Name, (i * step) + start)
                        };
                        if (!string.IsNullOrEmpty(templateParameterGroup.Tag))
                        {
                            structGroup.Tag = string.Format(templateParameterGroup.Tag, (i * step) + start);
                        }
                        if (templateParameterGroup.Length != null)
                        {
                            structGroup.Length = templateParameterGroup.Length;
                        }
                        if (templateParameterGroup.Address != null)
                        {
                            // The element group's address is moved by the same running offset as
                            // its parameters.
                            structGroup.Address = Convert.ToUInt16(templateParameterGroup.Address + structOffset);
                        }
                        structGroup.IsRefreshing = templateParameterGroup.IsRefreshing;
                        structGroup.SkipGlobalCommands = templateParameterGroup.SkipGlobalCommands;
                        structGroup.FirmWareAvailabilityChecker = templateParameterGroup.FirmWareAvailabilityChecker;
                        foreach (IParameter xmlParamTemplate in templateParameterGroup.Parameters)
                        {
                            XmlParameter xmlParameter = new XmlParameter
                            {
                                Name = string.Format(xmlParamTemplate.Name, (i * step) + start),
                                Tag = string.Format(xmlParamTemplate.Tag, (i * step) + start),
                                Register = new XmlRegister(Convert.ToInt32(xmlParamTemplate.Register.Address + structOffset),xmlParamTemplate.Register.Size,xmlParamTemplate.Register.AccessMode),
                                Format = xmlParamTemplate.Format,
                                FirmWareAvailabilityChecker = xmlParamTemplate.FirmWareAvailabilityChecker,
                                DataType = xmlParamTemplate.DataType,
                                Description = xmlParamTemplate.Description
                            };
                            xmlParameter.AdditionalInfo = xmlParamTemplate.AdditionalInfo;
                            xmlParameter.IsRefreshing = xmlParamTemplate.IsRefreshing;
                            xmlParameter.SeparatorGroupName = xmlParamTemplate.SeparatorGroupName;
                            xmlParameter.ImmediateWrite = xmlParamTemplate.ImmediateWrite;
                            xmlParameter.IsPrivateWriteAccess = xmlParamTemplate.IsPrivateWriteAccess;
                            structGroup.InternalParameters.Add(xmlParameter);
                        }
                        structGroup.TableId = configuration.NTableLastId;
                        parameterGroup.InternalChildGroups.Add(structGroup);
                        // The stride is the template Length that was copied onto the element
                        // group.
                        structOffset = Convert.ToUInt16(structOffset + structGroup.Length);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses the commands.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="group">The group.</param>
        public static void ParseCommands(XmlReader reader, ModuleConfiguration configuration, XmlParameterGroup group)
        {
            // Reads up to the Commands end element. Each Command start element is added to the
            // group, and, when it has a tag, also to the configuration-wide command dictionary.
            while (reader.Read() && reader.Name != "Commands") //Обработка тэгов <Command> в разделе <Commands>
            {
                if (!reader.IsStartElement("Command")) continue;

                // Visible, PrivateVisibleOnly, ResetInterval and Notify are required.
                // IsRequiresConfirmation may be missing or invalid and then counts as false.
                bool isVisible = bool.Parse(reader.GetAttribute("Visible"));
                bool isPrivateVisibleOnly = bool.Parse(reader.GetAttribute("PrivateVisibleOnly"));
                ushort resetInterval = ushort.Parse(reader.GetAttribute("ResetInterval"));
                string firmWareVisibility = reader.GetAttribute("FirmWareVisibility");
                bool notify = bool.Parse(reader.GetAttribute("Notify"));
                bool isRequiresConfirmation;
                if (!bool.TryParse(reader.GetAttribute("IsRequiresConfirmation"), out isRequiresConfirmation))
                    isRequiresConfirmation = false;
                // Name is a required child, followed optionally by Tag and then ImageName, in that
                // order.
                reader.ReadToFollowing("Name");
                string commandName = reader.ReadElementString("Name"); //Имя (обязательный элемент)
                //<tag> и <ImageName> - необязательные
                string tag = null;
                if (reader.IsStartElement("Tag"))
                    tag = reader.ReadElementString("Tag");
                string imageName = null;
                if (reader.IsStartElement("ImageName"))
                    imageName = reader.ReadElementString("ImageName");
                //Обработка атрибутов Address и Type (они есть только у <Command>
                ushort commandAddress = (ushort)ParseHexValue(reader.GetAttribute("Address"));
                IDataType dataType = configuration.InternalDataTypesDict[reader.GetAttribute("Type")];
                uint commandSize = configuration.InternalDataTypesDict[reader.GetAttribute("Type")].GetByteLength();
                // The Code element must be followed directly by an element whose content is an XML
                // boolean, which becomes NeedAlarmLock.
                reader.ReadToFollowing("Code"); //Переходим к разделу кода - <Код>
                string commandCode = reader.ReadElementString("Code");
                bool needAlarmLock = reader.ReadElementContentAsBoolean();
                // Command registers are always write-only and sized by the data type's byte
                // length.
                XmlRegister commandRegister = new XmlRegister(commandAddress, (int)commandSize, ERegisterAccessMode.WriteOnly);
                XmlModuleCommand moduleCommand = new XmlModuleCommand
                {
                    Name = commandName,
                    Tag = tag,
                    ImageName = imageName,
                    NeedAlarmLock = needAlarmLock,
                    IsVisible = isVisible,
                    DataType = dataType, Register = commandRegister, IsPrivateVisibleOnly = isPrivateVisibleOnly,
                    Code = dataType.Parse(ParseHexValue(commandCode).ToString(), null),
                    ResetInterval = resetInterval,
                    FirmWareAvailabilityChecker = new AvailabilityChecker(firmWareVisibility)
                };
                // Runs only after the initializer has set both Code and Register.
                moduleCommand.CommitCodeToRegister();
                moduleCommand.IsRequiresConfirmation = isRequiresConfirmation;
                moduleCommand.Notify = notify;
                group.InternalCommands.Add(moduleCommand);
                // Untagged commands stay in their group only. Tags must be unique across the whole
                // configuration, and a repeated tag throws InvalidOperationException.
                if (String.IsNullOrEmpty(moduleCommand.Tag))
                    continue;
                if (configuration.InternalModuleCommandsDict.ContainsKey(moduleCommand.Tag))
                    throw new InvalidOperationException("Команда с тегом '" + moduleCommand.Tag + "' уже существует");
                configuration.InternalModuleCommandsDict.Add(moduleCommand.Tag, moduleCommand);
            }
        }
        /// <summary>
        /// Parses the caches.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="group">The group.</param>
        public static void ParseCaches(XmlReader reader, XmlParameterGroup group)
        {
            // Reads up to the Caches end element. Each Cache keeps its TagID and TagItems as plain
            // strings on the group.
            while (reader.Read() && reader.Name != "Caches") //Обработка тэгов <Cache> в разделе <Caches>
            {
                if (!reader.IsStartElement("Cache")) continue;
                string tagID = reader.GetAttribute("TagID");
                string tagItems = reader.GetAttribute("TagItems");
                XmlCache cache = new XmlCache
                {
                    TagID = tagID,
                    TagItems = tagItems
                };
                group.InternalCaches.Add(cache);
            }
        }
        /// <summary>
        /// Parses the saving groups.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        public static void ParseSavingGroups(XmlReader reader, ModuleConfiguration configuration)
        {
            // Reads up to the SavingGroups end element, and each SavingGroup becomes a name paired
            // with its list of category tags.
            while (reader.Read() && reader.Name != "SavingGroups")
            {
                if (!reader.IsStartElement("SavingGroup")) continue;
                string groupName = reader.GetAttribute("Name");
                string endElementName = reader.Name;
                reader.ReadToFollowing("CategoryTag");
                List<string> tags = new List<string>();
                // Every child up to the SavingGroup end element must be a CategoryTag, because
                // ReadElementString requires that name and moves past each element.
                while (reader.Name != endElementName)
                {
                    tags.Add(reader.ReadElementString("CategoryTag"));
                }
                configuration.InternalSavingGroups.Add(new XmlSavingGroupInfo(groupName, tags));
            }
        }
        /// <summary>
        /// Parses the report layout.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="configuration">The configuration.</param>
        public static void ParseReportLayout(XmlReader reader, ModuleConfiguration configuration)
        {
            // Needs the reader on the ReportLayout start element and stops when no CategoryPath
            // follows.
            if (!reader.IsStartElement("ReportLayout")) return;
            if (!reader.ReadToFollowing("CategoryPath")) return;
            // Runs until the ReportLayout end element. This needs the parameter group tree to be
            // built already, because each path is searched in it.
            while (reader.Name != "ReportLayout")
            {
                try
                {
                    // A dotted path such as "Main.Inputs" is split into tag steps, and only the
                    // matched groups that are XmlParameterGroup instances are added to the report.
                    var list = configuration.ParametersGroup.FindParameterGroupsByTagPath(reader.ReadElementString("CategoryPath").Split('.'));
                    foreach (var item in list)
                    {
                        XmlParameterGroup group = item as XmlParameterGroup;
                        if (group != null)
                        {
                            configuration.InternalReportGroups.Add(group);
                        }
                    }
                }
                catch
                {
                    // Any failure ends the layout parsing silently, and the groups added before it
                    // remain in the report.
                    return;
                }
            }
        }
    }
}
