namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11MeasurementResults.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Plugins.MK11.MK11MeasurementResults.Properties.Resource" +
                            "s", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Amax {
            get {
                return ResourceManager.GetString("Amax", resourceCulture);
            }
        }
        
        public static string Amin {
            get {
                return ResourceManager.GetString("Amin", resourceCulture);
            }
        }
        
        public static string BlockAfterReset {
            get {
                return ResourceManager.GetString("BlockAfterReset", resourceCulture);
            }
        }
        
        public static string Can2Off {
            get {
                return ResourceManager.GetString("Can2Off", resourceCulture);
            }
        }
        
        public static string Channel1 {
            get {
                return ResourceManager.GetString("Channel1", resourceCulture);
            }
        }
        
        public static string Channel2 {
            get {
                return ResourceManager.GetString("Channel2", resourceCulture);
            }
        }
        
        public static string DataLoadingError {
            get {
                return ResourceManager.GetString("DataLoadingError", resourceCulture);
            }
        }
        
        public static string LogicOutput1Status {
            get {
                return ResourceManager.GetString("LogicOutput1Status", resourceCulture);
            }
        }
        
        public static string LogicOutput2Status {
            get {
                return ResourceManager.GetString("LogicOutput2Status", resourceCulture);
            }
        }
        
        public static string LogicOutput3Status {
            get {
                return ResourceManager.GetString("LogicOutput3Status", resourceCulture);
            }
        }
        
        public static string LogicOutput4Status {
            get {
                return ResourceManager.GetString("LogicOutput4Status", resourceCulture);
            }
        }
        
        public static string LogicOutput5Status {
            get {
                return ResourceManager.GetString("LogicOutput5Status", resourceCulture);
            }
        }
        
        public static string LogicOutput6Status {
            get {
                return ResourceManager.GetString("LogicOutput6Status", resourceCulture);
            }
        }
        
        public static string LogicOutput7Status {
            get {
                return ResourceManager.GetString("LogicOutput7Status", resourceCulture);
            }
        }
        
        public static string LogicOutput8Status {
            get {
                return ResourceManager.GetString("LogicOutput8Status", resourceCulture);
            }
        }
        
        public static string LogicOutputAlarmStatus {
            get {
                return ResourceManager.GetString("LogicOutputAlarmStatus", resourceCulture);
            }
        }
        
        public static string LogicOutputsStatus {
            get {
                return ResourceManager.GetString("LogicOutputsStatus", resourceCulture);
            }
        }
        
        public static string LogicOutputWarStatus {
            get {
                return ResourceManager.GetString("LogicOutputWarStatus", resourceCulture);
            }
        }
        
        public static string OneWriteCommand {
            get {
                return ResourceManager.GetString("OneWriteCommand", resourceCulture);
            }
        }
        
        public static string OutOfSetpoint1 {
            get {
                return ResourceManager.GetString("OutOfSetpoint1", resourceCulture);
            }
        }
        
        public static string OutOfSetpoint2 {
            get {
                return ResourceManager.GetString("OutOfSetpoint2", resourceCulture);
            }
        }
        
        public static string OutOfSetpoint3 {
            get {
                return ResourceManager.GetString("OutOfSetpoint3", resourceCulture);
            }
        }
        
        public static string OutOfSetpoint4 {
            get {
                return ResourceManager.GetString("OutOfSetpoint4", resourceCulture);
            }
        }
        
        public static string OutputCalibr {
            get {
                return ResourceManager.GetString("OutputCalibr", resourceCulture);
            }
        }
        
        public static string Outputs {
            get {
                return ResourceManager.GetString("Outputs", resourceCulture);
            }
        }
        
        public static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        public static string ReadFromBackup {
            get {
                return ResourceManager.GetString("ReadFromBackup", resourceCulture);
            }
        }
        
        public static string Rs485Off {
            get {
                return ResourceManager.GetString("Rs485Off", resourceCulture);
            }
        }
        
        public static string SensorCurrent {
            get {
                return ResourceManager.GetString("SensorCurrent", resourceCulture);
            }
        }
        
        public static string SensorFailure {
            get {
                return ResourceManager.GetString("SensorFailure", resourceCulture);
            }
        }
        
        public static string Setpoints {
            get {
                return ResourceManager.GetString("Setpoints", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string TestMode {
            get {
                return ResourceManager.GetString("TestMode", resourceCulture);
            }
        }
        
        public static string UserBlock {
            get {
                return ResourceManager.GetString("UserBlock", resourceCulture);
            }
        }
    }
}
