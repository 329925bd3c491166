namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Properties.Re" +
                                    "sources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Проверка подписи для {0} успешно завершена. Время проверки {1} .
        /// </summary>
        public static string CheckSignature {
            get {
                return ResourceManager.GetString("CheckSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл с таким именем уже существует!.
        /// </summary>
        public static string ErrorFileExist {
            get {
                return ResourceManager.GetString("ErrorFileExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закройте файл &quot;{0}&quot;  и повторите попытку сохранения.
        /// </summary>
        public static string ErrorNoPermission {
            get {
                return ResourceManager.GetString("ErrorNoPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закройте каталог &quot;{0}&quot;  и повторите попытку сохранения.
        /// </summary>
        public static string ErrorNoPermissionDirectory {
            get {
                return ResourceManager.GetString("ErrorNoPermissionDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Без категории.
        /// </summary>
        public static string NoCategory {
            get {
                return ResourceManager.GetString("NoCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет значения.
        /// </summary>
        public static string NoValueMessage {
            get {
                return ResourceManager.GetString("NoValueMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;RSAKeyValue&gt;&lt;Modulus&gt;pcByVQ7H9fVU6SZELA+CE3G0L3cWGAfQksz2RVgLZLBZ4i0XMtILjJf0U8n23UW2fIumsJabokm0Whb/9E6f4bBRPk3HbXLKuyPzRCyYon8+B9gpxg4mubnPCkXTqJsYTX3Rs+BTBTUlpGRv8v1eScfyfuNzfEFtnxW9bFdY6XldyJV/QafJvVLACLfzDr3B8k2eQPB29zt0V/FJBiqCLLLa94EkMmwKzEU1Q8LDziSDk1vX6r+drybkO78jTJK5AhuwKqID/rcEdQTaPChVtsmHmNRNP+5hWiGHiUmhq/RJ7Ltb1cWiQ63lOlHoFganfNprTz8o8GdSBZ7U8v/MKw==&lt;/Modulus&gt;&lt;Exponent&gt;AQAB&lt;/Exponent&gt;&lt;/RSAKeyValue&gt;.
        /// </summary>
        public static string PublicKey {
            get {
                return ResourceManager.GetString("PublicKey", resourceCulture);
            }
        }
    }
}
