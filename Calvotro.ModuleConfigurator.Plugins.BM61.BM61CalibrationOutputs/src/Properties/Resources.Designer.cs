namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationOutputs.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationOutputs.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Параметры выхода калибровки изменены!.
        /// </summary>
        public static string CalibrationDataChanged {
            get {
                return ResourceManager.GetString("CalibrationDataChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ток на минимальном значении.
        /// </summary>
        public static string CalibrCurrentMin {
            get {
                return ResourceManager.GetString("CalibrCurrentMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выход калибровки выключен, подождите...(20с).
        /// </summary>
        public static string CalibrIsNotUnable {
            get {
                return ResourceManager.GetString("CalibrIsNotUnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон выходного унифицированного тока.
        /// </summary>
        public static string CurrentRangeUnifiedOutput {
            get {
                return ResourceManager.GetString("CurrentRangeUnifiedOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное значение ЦАП.
        /// </summary>
        public static string MaximumValueOfDAC {
            get {
                return ResourceManager.GetString("MaximumValueOfDAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минимальное значение ЦАП.
        /// </summary>
        public static string MinimumValueOfDAC {
            get {
                return ResourceManager.GetString("MinimumValueOfDAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недостаточно настроек для плагина.
        /// </summary>
        public static string NoValidParameters {
            get {
                return ResourceManager.GetString("NoValidParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наибольшее значение из возможных: .
        /// </summary>
        public static string PickValueMax {
            get {
                return ResourceManager.GetString("PickValueMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наименьшее значение из возможных: .
        /// </summary>
        public static string PickValueMin {
            get {
                return ResourceManager.GetString("PickValueMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задайте текущий сигнал при минимуме выхода (4 мА), либо текущий сигнал при максимуме выхода (20 мА), подставьте соответствующее значени [остальное не уместилось].
        /// </summary>
        public static string SubTitleStepOne {
            get {
                return ResourceManager.GetString("SubTitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись значений для минимального и максимального выхода.
        /// </summary>
        public static string TitleStepFive {
            get {
                return ResourceManager.GetString("TitleStepFive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте токовый сигнал для максимума.
        /// </summary>
        public static string TitleStepFour {
            get {
                return ResourceManager.GetString("TitleStepFour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройка выхода калибровки.
        /// </summary>
        public static string TitleStepOne {
            get {
                return ResourceManager.GetString("TitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Готово.
        /// </summary>
        public static string TitleStepSix {
            get {
                return ResourceManager.GetString("TitleStepSix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте токовый сигнал для минимума.
        /// </summary>
        public static string TitleStepThree {
            get {
                return ResourceManager.GetString("TitleStepThree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройте токовый сигнал для минимума..
        /// </summary>
        public static string TitleStepTwo {
            get {
                return ResourceManager.GetString("TitleStepTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начальный режим калибровки.
        /// </summary>
        public static string TitleStepZero {
            get {
                return ResourceManager.GetString("TitleStepZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключить.
        /// </summary>
        public static string TurnOff {
            get {
                return ResourceManager.GetString("TurnOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить.
        /// </summary>
        public static string TurnOn {
            get {
                return ResourceManager.GetString("TurnOn", resourceCulture);
            }
        }
    }
}
