namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationAC.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationAC.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Параметры измерения уровня калибровки сохранены.
        /// </summary>
        public static string CalibrationDataChanged {
            get {
                return ResourceManager.GetString("CalibrationDataChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка модуля не проведена.
        /// </summary>
        public static string CalibrationNotFinished {
            get {
                return ResourceManager.GetString("CalibrationNotFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка блокирована.
        /// </summary>
        public static string CalibrIsNotUnable {
            get {
                return ResourceManager.GetString("CalibrIsNotUnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Высокий уровень.
        /// </summary>
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Занесите в таблицу полученные значения для верхнего и нижнего уровней калибровки..
        /// </summary>
        public static string InstalationADCUpperAndLowerCalibrationLevel {
            get {
                return ResourceManager.GetString("InstalationADCUpperAndLowerCalibrationLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последовательно нажимайте кнопки &quot;тах&quot;, &quot;min&quot; и &quot;izm&quot; для получения значения уровни среднего квадратического значения огибающих полигармоническойых составляющих и корректировки вибрации для
        ///выбранной точки измерения. Страничка перейдет на следующу [остальной текст контракта был усечен]&quot;;.
        /// </summary>
        public static string JumpInfo1 {
            get {
                return ResourceManager.GetString("JumpInfo1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рабочий диапазон вибрации для откалиброванного модуля...
        ///Установка низкого уровень калибровки: уровень вибрации 15-25% от выбранного диапазона измерения вибрации (для попарных датчиков относительной вибрации 100 мкм, для датчиков абсолютной вибрации 2000 мкм/с min).
        ///Установка высокого уровня калибровки: уровень вибрации 60-90% от выбранного диапазона измерения вибрации (для попарных датчиков относительной вибрации 400  [остальной текст контракта был усечен]&quot;;.
        /// </summary>
        public static string JumpInfo2 {
            get {
                return ResourceManager.GetString("JumpInfo2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Низкий уровень.
        /// </summary>
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уровень максимальной вибрации (1…8) ротора.
        /// </summary>
        public static string MaxRotorVibration {
            get {
                return ResourceManager.GetString("MaxRotorVibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уровень среднего квадратического значения огибающих полигармонических составляющих вибрации.
        /// </summary>
        public static string Poliharmonic {
            get {
                return ResourceManager.GetString("Poliharmonic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уровень вибрации на частоте вращения ротора.
        /// </summary>
        public static string Rotational1 {
            get {
                return ResourceManager.GetString("Rotational1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последовательно нажимайте кнопки тах, min и  izm для получения параметра УВч и корректировки вибрации..
        /// </summary>
        public static string SubTitleStepOne {
            get {
                return ResourceManager.GetString("SubTitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользовательская калибровка входных сигналов ADC.
        /// </summary>
        public static string TitleStepOne {
            get {
                return ResourceManager.GetString("TitleStepOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка диапазонов измерения.
        /// </summary>
        public static string TitleStepTwo {
            get {
                return ResourceManager.GetString("TitleStepTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измерения параметров калибровки ADC.
        /// </summary>
        public static string TitleStepZero {
            get {
                return ResourceManager.GetString("TitleStepZero", resourceCulture);
            }
        }
    }
}
