namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationOuts.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи средства StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationOuts.Properties.Resour" +
                            "ces", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentCulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка токового диапазона.
        /// </summary>
        public static string CalibrCurrentMin {
            get {
                return ResourceManager.GetString("CalibrCurrentMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка невозможна! Включите включите питание EТS-CC и перезапустите конфигурирование....
        /// </summary>
        public static string CalibrIsNotUnable {
            get {
                return ResourceManager.GetString("CalibrIsNotUnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное значение ЦАП.
        /// </summary>
        public static string MaxDACValue {
            get {
                return ResourceManager.GetString("MaxDACValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минимальное значение ЦАП.
        /// </summary>
        public static string MinDACValue {
            get {
                return ResourceManager.GetString("MinDACValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Некорректные конфигурационные параметры ЦАП!.
        /// </summary>
        public static string NoCorrectParameters {
            get {
                return ResourceManager.GetString("NoCorrectParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выставите максимальный {0} ток для {1} и нажмите далее.
        /// </summary>
        public static string PickValueMax {
            get {
                return ResourceManager.GetString("PickValueMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выставите минимальный {0} ток для {1} и нажмите далее.
        /// </summary>
        public static string PickValueMin {
            get {
                return ResourceManager.GetString("PickValueMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон токов на унифицированном выходе.
        /// </summary>
        public static string RangeCurrentOnUnifiedOutput {
            get {
                return ResourceManager.GetString("RangeCurrentOnUnifiedOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключите токовую петлю и включите канал. Проверьте наличие тока зарядки конденсатора в токовой петле.
        /// </summary>
        public static string SubTitleStepOne {
            get {
                return ResourceManager.GetString("SubTitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец.
        /// </summary>
        public static string TitleStepFive {
            get {
                return ResourceManager.GetString("TitleStepFive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключите диапазон {0}.
        /// </summary>
        public static string TitleStepFour {
            get {
                return ResourceManager.GetString("TitleStepFour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка наличия тока зарядки конденсатора. 
        /// </summary>
        public static string TitleStepOne {
            get {
                return ResourceManager.GetString("TitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этап 3/5.
        /// </summary>
        public static string TitleStepThree {
            get {
                return ResourceManager.GetString("TitleStepThree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этап 2/5.
        /// </summary>
        public static string TitleStepTwo {
            get {
                return ResourceManager.GetString("TitleStepTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введение.
        /// </summary>
        public static string TitleStepZero {
            get {
                return ResourceManager.GetString("TitleStepZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключить питание на токовой петле.
        /// </summary>
        public static string TurnOff {
            get {
                return ResourceManager.GetString("TurnOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить питание на токовой петле.
        /// </summary>
        public static string TurnOn {
            get {
                return ResourceManager.GetString("TurnOn", resourceCulture);
            }
        }
    }
}
