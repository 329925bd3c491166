namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test connection with module via COM port.
        /// </summary>
        internal static string ComPortOpening {
            get {
                return ResourceManager.GetString("ComPortOpening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connected to module.
        /// </summary>
        internal static string ConnectedTo {
            get {
                return ResourceManager.GetString("ConnectedTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CRC16 of the response is not correct.
        /// </summary>
        internal static string Crc16NotCorrect {
            get {
                return ResourceManager.GetString("Crc16NotCorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error accured:.
        /// </summary>
        internal static string ErrorMessageAccured {
            get {
                return ResourceManager.GetString("ErrorMessageAccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to command.
        /// </summary>
        internal static string ErrorMessageCommand {
            get {
                return ResourceManager.GetString("ErrorMessageCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to connection test.
        /// </summary>
        internal static string ErrorMessageConnectionTest {
            get {
                return ResourceManager.GetString("ErrorMessageConnectionTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to reading.
        /// </summary>
        internal static string ErrorMessageReading {
            get {
                return ResourceManager.GetString("ErrorMessageReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UNKNOWN.
        /// </summary>
        internal static string ErrorMessageUnknownCommand {
            get {
                return ResourceManager.GetString("ErrorMessageUnknownCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to While executing request:.
        /// </summary>
        internal static string ErrorMessageWhenRequesting {
            get {
                return ResourceManager.GetString("ErrorMessageWhenRequesting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to writing.
        /// </summary>
        internal static string ErrorMessageWriting {
            get {
                return ResourceManager.GetString("ErrorMessageWriting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occured when connection to com port.
        /// </summary>
        internal static string ErrorWhenConnectingToComPort {
            get {
                return ResourceManager.GetString("ErrorWhenConnectingToComPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Module address.
        /// </summary>
        internal static string ModuleAddress {
            get {
                return ResourceManager.GetString("ModuleAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request or response is empty.
        /// </summary>
        internal static string RequestOrResponseIsEmpty {
            get {
                return ResourceManager.GetString("RequestOrResponseIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load/response length abnormal.
        /// </summary>
        internal static string ResponseLengthError {
            get {
                return ResourceManager.GetString("ResponseLengthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected module response.
        /// </summary>
        internal static string TestConnectionError {
            get {
                return ResourceManager.GetString("TestConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected module response..
        /// </summary>
        internal static string TestConnectionRepeatError {
            get {
                return ResourceManager.GetString("TestConnectionRepeatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Module doesn't response.
        /// </summary>
        internal static string TestModuleConnectionError {
            get {
                return ResourceManager.GetString("TestModuleConnectionError", resourceCulture);
            }
        }
    }
}
