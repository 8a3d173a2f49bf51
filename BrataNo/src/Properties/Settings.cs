/*
 * Gives typed access to application settings through one shared, synchronized instance. The only
 * value is an application-scoped web service address. It is read-only at run time and has a
 * built-in default that applies when the configuration file gives none.
 */
namespace BrataNo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://dev.services.example/webservice.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string OBRODEX_WindowsService_ObrodexWeb_ObrodexWebService {
            get {
                // The value is looked up by the setting's name, so the key must match the property
                // name exactly.
                return ((string)(this["OBRODEX_WindowsService_ObrodexWeb_ObrodexWebService"]));
            }
        }
    }
}
