/*
 * Backs the plugin's editor, which is exported to the host through MEF as an IPlugin. Each
 * property wraps a device parameter found by Tag in Refresh. It converts the parameter's raw byte
 * or ushort value to and from a list entry or text, and raises notifications for itself and its
 * IsNotWrite flag. The chosen module type sets the offset, the type code and the message list, all
 * read from XML in the CanCodeSending parameter's AdditionalInfo. Refresh must run before the
 * setters are used, since the parameter fields stay null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Xml;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator
{
    [Export(typeof(IPlugin))]
    public class Bi24Can2ConfiguratorViewModel : NodeEditorBase
    {
        /// <summary>
        /// Module types read from the XML description; filled by ParseCan2AdditionalInfo and
        /// searched by code and offset in Refresh.
        /// </summary>
        private readonly AdditionalInfo can2Dictionary = new AdditionalInfo();

        /// <summary>
        /// Pairs the byte code stored in the CanSpeed parameter with the number shown for it;
        /// CanSpeed looks entries up by code.
        /// </summary>
        private readonly List<Tuple<byte, int>> canSpeedSource = new List<Tuple<byte, int>> {
                                                                                               new Tuple<byte, int> (0, 1000),
                                                                                               new Tuple<byte, int> (1, 500),
                                                                                               new Tuple<byte, int> (2, 250),
                                                                                               new Tuple<byte, int> (3, 200),
                                                                                               new Tuple<byte, int> (4, 125),
                                                                                               new Tuple<byte, int> (5, 100),
                                                                                               new Tuple<byte, int> (6, 40)
                                                                                           };

        /// <summary>
        /// Code n selects a mask with n digits after the point, so code 2 shows as ##.##.
        /// </summary>
        public List<Tuple<byte, string>> NumFormatSource { get; } = new List<Tuple<byte, string>> {
                                                                                                       new Tuple<byte, string> (0, "####"),
                                                                                                       new Tuple<byte, string> (1, "###.#"),
                                                                                                       new Tuple<byte, string> (2, "##.##"),
                                                                                                       new Tuple<byte, string> (3, "#.###")
                                                                                                   };

        /// <summary>
        /// Message parameters of the selected module type; replaced whenever
        /// SetDataByCanCodeSending runs with a non-null type.
        /// </summary>
        public List<Parameter> CanCodeMsgSource { get; private set; }

        /// <summary>
        /// Hex text shown for the address; the parameter itself holds the parsed ushort.
        /// </summary>
        private string canAddress;
        private Parameter canCodeMsg;
        private ModuleType canCodeSending;
        /// <summary>
        /// Device parameters are null until Refresh finds them by Tag, so the setters rely on
        /// Refresh having run first.
        /// </summary>
        private IParameter canAddressParam;
        private IParameter canCodeMsgParam;
        private IParameter canCodeSendingParam;
        private IParameter canOffsetMsgParam;
        private IParameter canOnParam;
        private IParameter canSpeedParam;
        private IParameter numFormatParam;
        private IParameter typeParam;

        public Parameter CanCodeMsg
        {
            get { return canCodeMsg; }
            // Writes the message code only for a non-null selection, but always raises both
            // notifications so the IsNotWrite flag is re-read.
            set {
                canCodeMsg = value;
                if (canCodeMsg != null) {
                    canCodeMsgParam.CurrentValue = canCodeMsg.Code;
                }

                RaisePropertyChanged("CanCodeMsg");
                RaisePropertyChanged("IsNotWriteCanCodeMsg");
            }
        }

        /// <summary>
        /// True only while connected and while the module still holds a value different from the
        /// edited one; every IsNotWrite property uses this same rule.
        /// </summary>
        public bool IsNotWriteCanCodeMsg => IsNotWriteParam (canCodeMsgParam);

        public bool? CanOn
        {
            // A missing parameter or value yields null; otherwise a stored 1 means on and any
            // other byte means off. The cast expects the value to be a byte.
            get {
                return canOnParam?.CurrentValue == null
                           ? (bool?) null
                           : (byte) canOnParam.CurrentValue == 1;
            }

            set {
                // A null input is stored as off, so the parameter only ever receives 0 or 1.
                if (value == null) {
                    value = false;
                }
                canOnParam.CurrentValue = value == true ? (byte) 1 : (byte) 0;
                RaisePropertyChanged("IsNotWriteCanOn");
                RaisePropertyChanged("CanOn");
            }
        }

        public bool IsNotWriteCanOn => IsNotWriteParam (canOnParam);

        public IEnumerable<Tuple<byte, int>> CanSpeedSource => canSpeedSource;

        public Tuple<byte, int> CanSpeed
        {
            // Translates the stored code back to its list entry; a code missing from the table,
            // such as 7, gives null.
            get {
                if (canSpeedParam?.CurrentValue == null) {
                    return null;
                }
                return canSpeedSource.Find(x => x.Item1 == (byte) canSpeedParam.CurrentValue);
            }

            set {
                // A null selection leaves the parameter unchanged but still raises notifications.
                if (value != null) {
                    canSpeedParam.CurrentValue = value.Item1;
                }
                RaisePropertyChanged("IsNotWriteCanSpeed");
                RaisePropertyChanged("CanSpeed");
            }
        }

        public bool IsNotWriteCanSpeed => IsNotWriteParam (canSpeedParam);

        public object CanAddressDec => canAddressParam?.CurrentValue;

        public string CanAddress
        {
            get { return canAddress; }
            set {
                // The text is kept before validation, so rejected input stays in the field while
                // the parameter keeps its previous number.
                canAddress = value;
                if (string.IsNullOrEmpty (canAddress)) {
                    throw new Exception(Resources.AddressMustNotBeEmpty);
                }
                ushort number;
                // Parses bare hex digits with no 0x prefix, so 1A2F gives 6703. Text above FFFF,
                // or text with other characters, fails and throws the localized requirement
                // message.
                if (!ushort.TryParse(canAddress, NumberStyles.AllowHexSpecifier, null, out number)) {
                    throw new Exception(Resources.AddressRequirements);
                }
                canAddressParam.CurrentValue = number;

                RaisePropertyChanged("IsNotWriteCanAddress");
                RaisePropertyChanged("CanAddress");
                RaisePropertyChanged("CanAddressDec");
            }
        }

        public bool IsNotWriteCanAddress => IsNotWriteParam (canAddressParam);

        public IEnumerable<ModuleType> CanCodeSendingSource => can2Dictionary.ModuleTypes;

        public ModuleType CanCodeSending
        {
            get { return canCodeSending; }
            set {
                // SetDataByCanCodeSending replaces CanCodeMsgSource before the first parameter of
                // the new type is picked. That pick goes through the CanCodeMsg setter, so its
                // code is written to the device parameter too. A null or parameterless type clears
                // the selection.
                canCodeSending = value;
                SetDataByCanCodeSending();

                // при изменении CanCodeSending переход на первый Parameter
                CanCodeMsg = canCodeSending != null && canCodeSending.Parameters.Count > 0 ? canCodeSending.Parameters[0] : null;
                RaisePropertyChanged("CanCodeMsg");
            }
        }

        public bool IsNotWriteCanCodeSending => IsNotWriteParam (canCodeSendingParam);

        public object CanOffsetMsg
        {
            // The setter ignores input; the value changes only through the selected module type's
            // offset.
            get { return (byte?) canOffsetMsgParam?.CurrentValue; }
            set { }
        }

        public bool IsNotWriteCanOffsetMsg => IsNotWriteParam (canOffsetMsgParam);

        public object Type
        {
            // Shows the name mapped from the stored type code, or null for a code outside 0 to 3;
            // the setter ignores input.
            get { return typeParam?.CurrentValue == null ? null : GetTypeNameByTypeCode ((byte) typeParam.CurrentValue); }
            set { }
        }

        public bool IsNotWriteType => IsNotWriteParam (typeParam);

        public Tuple<byte, string> NumFormat
        {
            get {
                // Looks the stored byte up in NumFormatSource; an unknown code gives null.
                return numFormatParam?.CurrentValue == null
                           ? null
                           : NumFormatSource.Find(x => x.Item1 == (byte) numFormatParam.CurrentValue);
            }

            set {
                // Expects a non-null selection, since Item1 is read without a check.
                numFormatParam.CurrentValue = value.Item1;
                RaisePropertyChanged("NumFormat");
                RaisePropertyChanged("IsNotWriteNumFormat");
            }
        }

        public bool IsNotWriteNumFormat => IsNotWriteParam (numFormatParam);

        /// <summary>
        /// Copies the selected type's code, offset and type code into their device parameters and
        /// swaps in its message list. With no selection it returns without writing or notifying.
        /// </summary>
        private void SetDataByCanCodeSending ()
        {
            if (canCodeSending == null) {
                return;
            }
            canCodeSendingParam.CurrentValue = canCodeSending.Code;
            canOffsetMsgParam.CurrentValue = canCodeSending.Offset;
            typeParam.CurrentValue = GetTypeCodeByTypeName (canCodeSending.Type);

            CanCodeMsgSource = canCodeSending.Parameters;
            RaisePropertyChanged("CanCodeMsgSource");

            RaisePropertyChanged("CanCodeSending");
            RaisePropertyChanged("IsNotWriteCanCodeSending");

            RaisePropertyChanged("CanOffsetMsg");
            RaisePropertyChanged("IsNotWriteCanOffsetMsg");

            RaisePropertyChanged("Type");
            RaisePropertyChanged("IsNotWriteType");
        }

        /// <summary>
        /// Unknown names fall back to 0, the same code as UnsignedInt(2), so such a type later
        /// reads back as UnsignedInt(2).
        /// </summary>
        private static byte GetTypeCodeByTypeName (string typeName)
        {
            switch (typeName) {
                case "UnsignedInt(2)":
                    return 0;
                case "SignedInt(2)":
                    return 1;
                case "Float(3)":
                    return 2;
                case "Float(4)":
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of GetTypeCodeByTypeName for codes 0 to 3; any other code gives null.
        /// </summary>
        private static string GetTypeNameByTypeCode (byte typeCode)
        {
            switch (typeCode) {
                case 0:
                    return "UnsignedInt(2)";
                case 1:
                    return "SignedInt(2)";
                case 2:
                    return "Float(3)";
                case 3:
                    return "Float(4)";
                default:
                    return null;
            }
        }

        private bool IsNotWriteParam (IParameter parameter)
        {
            // Reports no pending difference while disconnected or when the parameter was not
            // found, so nothing is flagged offline.
            if (!Host.Communicator.IsConnected || parameter == null) {
                return false;
            }
            return parameter.ModuleValueIsNotEqualCurrentValue;
        }

        /// <summary>
        /// Rebuilds can2Dictionary from the CanCodeSending parameter's AdditionalInfo. After the
        /// root start tag, each ModuleType element gives a type from its name and type attributes
        /// and its hex code and offset attributes. Each element inside it adds a parameter from its
        /// name and hex code. Reading ends at the first node named Tips. Hex code 1A gives 26. A
        /// missing code or offset throws InvalidOperationException, and a value above FF makes
        /// byte.Parse throw.
        /// </summary>
        private void ParseCan2AdditionalInfo ()
        {
            can2Dictionary.Clear();
            XmlReader xmlReader = XmlReader.Create (new StringReader(canCodeSendingParam.AdditionalInfo));
            xmlReader.ReadStartElement();
            while (xmlReader.Name != "Tips") {
                ModuleType moduleType = null;
                if (xmlReader.IsStartElement ("ModuleType")) {
                    var moduleTypeName = xmlReader.GetAttribute ("name");
                    var moduleTypeCode = byte.Parse(xmlReader.GetAttribute("code") ?? throw new InvalidOperationException(), NumberStyles.AllowHexSpecifier);
                    var moduleTypeOffset = byte.Parse(xmlReader.GetAttribute("offset") ?? throw new InvalidOperationException(), NumberStyles.AllowHexSpecifier);
                    var moduleTypeType = xmlReader.GetAttribute ("type");
                    moduleType = new ModuleType (moduleTypeName, moduleTypeCode, moduleTypeOffset, moduleTypeType);
                    xmlReader.Read();
                    // Each child element up to the ModuleType end tag is read as a parameter;
                    // whitespace and end tags between them are skipped.
                    while (xmlReader.Name != "ModuleType") {
                        if (xmlReader.NodeType == XmlNodeType.Element) {
                            var paramName = xmlReader.GetAttribute ("name");
                            var paramCode = byte.Parse(xmlReader.GetAttribute("code") ?? throw new InvalidOperationException(), NumberStyles.AllowHexSpecifier);
                            moduleType.AddParameter (paramName, paramCode);
                        }
                        xmlReader.Read();
                    }
                    xmlReader.ReadEndElement();
                }
                
                if(moduleType!=null)
                    can2Dictionary.AddModuleType (moduleType);
            }
        }

        public override string Name => "BI24CanConfigurator";

        public override Visual View => new Bi24Can2ConfiguratorView (this);

        /// <summary>
        /// Resolves each device parameter by Tag and keeps it once found, so later calls skip the
        /// search. It then reloads the selections from the stored values and raises every
        /// notification.
        /// </summary>
        public override void Refresh ()
        {
            if (canOnParam == null) {
                canOnParam = Parameters.Find(param => param.Tag == "CanOn");
            }
            if (canSpeedParam == null) {
                canSpeedParam = Parameters.Find(param => param.Tag == "CanSpeed");
            }
            if (canAddressParam == null) {
                canAddressParam = Parameters.Find(param => param.Tag == "CanAddress");
            }
            if (numFormatParam == null) {
                numFormatParam = Parameters.Find(param => param.Tag == "NumFormat");
            }
            if (canOffsetMsgParam == null) {
                canOffsetMsgParam = Parameters.Find(param => param.Tag == "CanOffsetMsg");
            }
            if (typeParam == null) {
                typeParam = Parameters.Find(param => param.Tag == "Type");
            }
            if (canCodeMsgParam == null) {
                canCodeMsgParam = Parameters.Find(param => param.Tag == "CanCodeMsg");
            }

            if (canAddressParam.CurrentValue != null) {
                // Formats the stored ushort as four uppercase hex digits, so 6703 becomes 1A2F. It
                // goes through the CanAddress setter, which parses it back to the same number and
                // notifies.
                CanAddress = $"{(ushort) canAddressParam.CurrentValue:X4}";
            }
            // The XML is parsed only when the CanCodeSending parameter is first resolved, so the
            // module type list is built once.
            if (canCodeSendingParam == null) {
                canCodeSendingParam = Parameters.Find(param => param.Tag == "CanCodeSending");
                ParseCan2AdditionalInfo();
            }

            if (canCodeSendingParam.CurrentValue != null) {
                // Sets the field directly, bypassing the setter, so the stored message code is not
                // replaced by the type's first parameter. It needs a stored offset. An unmatched
                // code and offset pair gives null, and SetDataByCanCodeSending then does nothing.
                canCodeSending = can2Dictionary[(byte) canCodeSendingParam.CurrentValue, (byte) canOffsetMsgParam.CurrentValue];
                RaisePropertyChanged("CanCodeSendingSource");
                SetDataByCanCodeSending();

                if (canCodeSending != null && canCodeMsgParam.CurrentValue != null) {
                    var foundSelectedParam =
                        CanCodeMsgSource.Find(x => x.Code == (byte) canCodeMsgParam.CurrentValue);
                    if (foundSelectedParam != null) {
                        // The selection is posted to the UI dispatcher and runs after the current
                        // work. It sets the field directly, so the device parameter is not written
                        // again.
                        Host.VisualController.Dispatcher.BeginInvoke (new Action (() => {
                            canCodeMsg = foundSelectedParam;

                            RaisePropertyChanged("CanCodeMsg");
                            RaisePropertyChanged("IsNotWriteCanCodeMsg");
                        }));
                    }
                }
            }
            else {
                // With no stored code, only the list and selection notifications are raised.
                RaisePropertyChanged("CanCodeSendingSource");
                RaisePropertyChanged("CanCodeSending");
                RaisePropertyChanged("IsNotWriteCanCodeSending");
            }
            RaisePropertyChanged("CanOn");
            RaisePropertyChanged("IsNotWriteCanOn");

            RaisePropertyChanged("CanSpeed");
            RaisePropertyChanged("IsNotWriteCanSpeed");

            RaisePropertyChanged("CanAddress");
            RaisePropertyChanged("IsNotWriteCanAddress");

            RaisePropertyChanged("CanOffsetMsg");
            RaisePropertyChanged("IsNotWriteCanOffsetMsg");

            RaisePropertyChanged("NumFormat");
            RaisePropertyChanged("IsNotWriteNumFormat");
        }
    }
}
