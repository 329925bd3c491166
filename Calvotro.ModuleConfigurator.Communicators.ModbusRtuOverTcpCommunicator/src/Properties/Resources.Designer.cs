namespace Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator.Propert" +
                            "ies.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на address.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идет открытие COM-порта..
        /// </summary>
        public static string ComPortOpening {
            get {
                return ResourceManager.GetString("ComPortOpening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произведено подключение к модулю c адресом.
        /// </summary>
        public static string ConnectedTo {
            get {
                return ResourceManager.GetString("ConnectedTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка. .
        /// </summary>
        public static string ErrorMessageAccured {
            get {
                return ResourceManager.GetString("ErrorMessageAccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка команды..
        /// </summary>
        public static string ErrorMessageCommand {
            get {
                return ResourceManager.GetString("ErrorMessageCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка тестового подключения..
        /// </summary>
        public static string ErrorMessageConnectionTest {
            get {
                return ResourceManager.GetString("ErrorMessageConnectionTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка чтения..
        /// </summary>
        public static string ErrorMessageReading {
            get {
                return ResourceManager.GetString("ErrorMessageReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка неизвестной команды..
        /// </summary>
        public static string ErrorMessageUnknownCommand {
            get {
                return ResourceManager.GetString("ErrorMessageUnknownCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При запросе .
        /// </summary>
        public static string ErrorMessageWhenRequesting {
            get {
                return ResourceManager.GetString("ErrorMessageWhenRequesting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи..
        /// </summary>
        public static string ErrorMessageWriting {
            get {
                return ResourceManager.GetString("ErrorMessageWriting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка открытия COM-порта..
        /// </summary>
        public static string ErrorWhenConnectingToComPort {
            get {
                return ResourceManager.GetString("ErrorWhenConnectingToComPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP-адрес.
        /// </summary>
        public static string IpAddress {
            get {
                return ResourceManager.GetString("IpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP-порт.
        /// </summary>
        public static string IpPort {
            get {
                return ResourceManager.GetString("IpPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес модуля.
        /// </summary>
        public static string ModuleAddress {
            get {
                return ResourceManager.GetString("ModuleAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует тело запроса или ответа.
        /// </summary>
        public static string RequestOrResponseIsEmpty {
            get {
                return ResourceManager.GetString("RequestOrResponseIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В ответе недостаточно данных.
        /// </summary>
        public static string ResponseLengthError {
            get {
                return ResourceManager.GetString("ResponseLengthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось подключиться к модулю. .
        /// </summary>
        public static string TestConnectionError {
            get {
                return ResourceManager.GetString("TestConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тестовый запрос не прошел..
        /// </summary>
        public static string TestConnectionRepeatError {
            get {
                return ResourceManager.GetString("TestConnectionRepeatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется тестовый запрос доступа к модулю по IP-адресу, адресу модуля, указанным в свойствах коммуникатора, предназначенного для управления каналом связи. .
        /// </summary>
        public static string TestModuleConnection {
            get {
                return ResourceManager.GetString("TestModuleConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка тестового подключения к модулю. .
        /// </summary>
        public static string TestModuleConnectionError {
            get {
                return ResourceManager.GetString("TestModuleConnectionError", resourceCulture);
            }
        }
    }
}
