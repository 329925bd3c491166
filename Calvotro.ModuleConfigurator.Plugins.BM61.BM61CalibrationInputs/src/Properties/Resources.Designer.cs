namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationInputs.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой VS-проект.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationInputs.Properties.Resources" +
                                    "", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Калибровка канала усиления успешно завершена! &lt;Br/&gt;
        /// Не забудьте сохранить изменения в параметрах устройства.
        /// </summary>
        public static string CalibrationDataChanged {
            get {
                return ResourceManager.GetString("CalibrationDataChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мин. сила тока.
        /// </summary>
        public static string CalibrCurrentMin {
            get {
                return ResourceManager.GetString("CalibrCurrentMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка канала усиления заблокирована!
        /// </summary>
        public static string CalibrIsNotUnable {
            get {
                return ResourceManager.GetString("CalibrIsNotUnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Макс. значение АЦП.
        /// </summary>
        public static string CAPMaxValue {
            get {
                return ResourceManager.GetString("CAPMaxValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мин. значение АЦП.
        /// </summary>
        public static string CAPMinValue {
            get {
                return ResourceManager.GetString("CAPMinValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон входных токов.
        /// </summary>
        public static string InputCurrentRange {
            get {
                return ResourceManager.GetString("InputCurrentRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно откалибровать параметры. &lt;Br /&gt;
        /// Убедитесь, что оборудование подключено, необходимые параметры включены и Backup данные загружены.
        /// </summary>
        public static string NoValidParameters {
            get {
                return ResourceManager.GetString("NoValidParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход канала {0} должен быть замкнут накоротко. На экране АЦП - отображается Мин.значение АЦП.
        /// </summary>
        public static string OnInputMax {
            get {
                return ResourceManager.GetString("OnInputMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход канала {0} - активный на ток {1}мА. Выберите необходимый диапазон входных токов.
        /// </summary>
        public static string OnInputMin {
            get {
                return ResourceManager.GetString("OnInputMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание! При калибровке данные канала усиления будут сброшены.  &lt;Br/&gt;
        ///Для успешной калиброки Вы должны выполнить ДВА шага подряд без сохранения. В случае ошибки - повторите калибровку с самого начала.
        /// </summary>
        public static string SubTitleStepOne {
            get {
                return ResourceManager.GetString("SubTitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг 5. Калибровка окончена!.
        /// </summary>
        public static string TitleStepFour {
            get {
                return ResourceManager.GetString("TitleStepFour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг 2. Минимальный ток.
        /// </summary>
        public static string TitleStepOne {
            get {
                return ResourceManager.GetString("TitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг 4. Максимальный ток.
        /// </summary>
        public static string TitleStepThree {
            get {
                return ResourceManager.GetString("TitleStepThree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг 3. Ток КЗ.
        /// </summary>
        public static string TitleStepTwo {
            get {
                return ResourceManager.GetString("TitleStepTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг 1. Установка значений.
        /// </summary>
        public static string TitleStepZero {
            get {
                return ResourceManager.GetString("TitleStepZero", resourceCulture);
            }
        }
    }
}
