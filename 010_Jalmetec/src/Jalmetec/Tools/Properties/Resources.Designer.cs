namespace Jalmetec.Tools.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalmetec.Tools.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string WinFormStrings_ar_SA {
            get {
                return ResourceManager.GetString("WinFormStrings_ar_SA", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_ar_SA_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_ar_SA_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_cs_CZ {
            get {
                return ResourceManager.GetString("WinFormStrings_cs_CZ", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_da_DK {
            get {
                return ResourceManager.GetString("WinFormStrings_da_DK", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_da_DK_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_da_DK_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_de_DE {
            get {
                return ResourceManager.GetString("WinFormStrings_de_DE", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_de_DE_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_de_DE_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_el_GR {
            get {
                return ResourceManager.GetString("WinFormStrings_el_GR", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_el_GR_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_el_GR_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_en {
            get {
                return ResourceManager.GetString("WinFormStrings_en", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_en_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_en_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_es_ES {
            get {
                return ResourceManager.GetString("WinFormStrings_es_ES", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_es_ES_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_es_ES_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_fi_FI {
            get {
                return ResourceManager.GetString("WinFormStrings_fi_FI", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_fi_FI_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_fi_FI_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_fr_FR {
            get {
                return ResourceManager.GetString("WinFormStrings_fr_FR", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_fr_FR_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_fr_FR_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_it_IT {
            get {
                return ResourceManager.GetString("WinFormStrings_it_IT", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_it_IT_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_it_IT_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_ja_JP {
            get {
                return ResourceManager.GetString("WinFormStrings_ja_JP", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_ja_JP_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_ja_JP_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_nl_NL {
            get {
                return ResourceManager.GetString("WinFormStrings_nl_NL", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_nl_NL_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_nl_NL_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_pt_BR {
            get {
                return ResourceManager.GetString("WinFormStrings_pt_BR", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_pt_BR_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_pt_BR_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_ru_RU {
            get {
                return ResourceManager.GetString("WinFormStrings_ru_RU", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_ru_RU_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_ru_RU_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_sl_SI {
            get {
                return ResourceManager.GetString("WinFormStrings_sl_SI", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_sl_SI_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_sl_SI_Designer", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_zh_CHS {
            get {
                return ResourceManager.GetString("WinFormStrings_zh_CHS", resourceCulture);
            }
        }
        
        internal static string WinFormStrings_zh_CHS_Designer {
            get {
                return ResourceManager.GetString("WinFormStrings_zh_CHS_Designer", resourceCulture);
            }
        }
    }
}
