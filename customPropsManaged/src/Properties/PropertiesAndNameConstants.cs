/*
 * Supplies the generated resource and settings accessors, and declares the contract and shared
 * enums that the property controls use to talk to the host session. Resources builds its
 * ResourceManager on first read and reuses it. Settings exposes one synchronized instance, created
 * when the type initializes. ISwSession is how controls read, resolve and write properties and
 * dimensions; for example, the text box resolves a dimension through getResolvedDimValue and
 * inserts the result. The enums fix numeric codes for page contexts, document types, control
 * types, combo modes and data sources.
 */
using System.Collections.Generic;
using System.Configuration;

namespace Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Null until ResourceManager is first read; after that it holds the single manager that
        /// every later read returns.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // Looks up the embedded resource set named Properties.Resources in the
                    // assembly that defines this class.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Properties.Resources", typeof(Resources).Assembly);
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
    }

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// Synchronized wraps the new instance so that setting reads and writes through Default are
        /// serialized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}

namespace customPropsManaged
{
    public interface ISwSession
    {
        /// <summary>
        /// Returns success as a bool and passes the value back twice, unresolved and resolved,
        /// through the two ref strings.
        /// </summary>
        bool getSWProperty(string strProp, bool bFromActiveConfig, int valType, ref string unresolvedValOut, ref string resolvedValOut);
        bool isLinkedProp(string strProp, bool bFromActiveConfig);
        string getSWLinkedPropertyVal(string propName, string linkedName, bool bFromActiveConfig,ref string unresolvedValOut);
        /// <summary>
        /// Fills the caller's two lists rather than returning new ones, and reports through
        /// bAllSame across the values it gathers.
        /// </summary>
        void getSWLinkedProperties(string propName, string linkedName, bool bFromActiveConfig, List<string> propVals, List<string> unresolvedPropVals, ref bool bAllSame);
        void getSWProperties(string propName, bool bFromActiveConfig, int valTypeIn, List<string> propVals, ref bool bAllSame);
        void getAllDocNames(List<string> docNames);
        void getMSAccessDBStrings(string dbPathStr, string queryStr, List<string> itemNames);
        bool isX64BitProcess();
        void setSWProperties(string[] propNames, string[] propVals, int[] valTypes, bool[] applyTo);
        void showFilePropsDlg();
        void showMaterialPopup(int x, int y);
        void setSWPropertiesMultiMode(string[] propNames, string[] propVals, int[] valTypes, bool[] applyTo);
        void setDocModified(bool bIsMultiMode);
        /// <summary>
        /// The text box treats a return equal to the quoted name it passed as a failed resolution,
        /// and then keeps the unquoted name as plain text.
        /// </summary>
        string getResolvedDimValue(string dimName,bool bActiveConfig, string propName);
        string getDimNameWithConfig(string dimName);
        string getTranslatedString(string nameIn);
        void showPaneBuilderApp();
        void setFocusOnHostedWnd();
        void saveTemplateNameInDoc(string templatePath);
        void showTemplateOptionsDilaog(string templatePath);
        bool showLWSetToResolvedDlg(ref bool bMsgBoxShown);
        void wantDimSelNotification(bool yesNo);
        bool shouldSaveChanges();
        void refreshPage();
        int getThemeColor(string iColorName);
        bool is3DExperienceCompatible();
    }

    /// <summary>
    /// Implicit values run from 0 to 4, so e_Part is 1, e_Assy 2 and e_Weld 4, matching DocTypes_e;
    /// reordering members breaks that match.
    /// </summary>
    public enum pageContext_e
    {
        e_None, e_Part, e_Assy, e_Drawing, e_Weld
    }

    /// <summary>
    /// Document types the host passes to loadLayoutMultiMode; the numbers match pageContext_e's
    /// e_Part, e_Assy and e_Weld.
    /// </summary>
    public enum DocTypes_e
    {
        swDocPART = 1,
        swDocASSEMBLY = 2,
        /// <summary>
        /// No member is 3, the value that pageContext_e gives to e_Drawing.
        /// </summary>
        swDocWELDPART = 4
    }
    /// <summary>
    /// Enums common to both C++ and C#
    /// NOTE if this enum gets changed in any way, please make sure to update swapi::ControlType_e in the 
    /// C# app to make sure all is in sync
    /// </summary>
    public enum ControlModeComboBox_e
    {
        /// <summary>
        /// Numbered implicitly: None 0, YesNo 1, DateAsCalendar 2.
        /// </summary>
        None,
        YesNo,
        DateAsCalendar
    };

    /// <summary>
    /// Members are numbered implicitly from None as 0 to RadioButton as 5, so inserting one shifts
    /// every later value.
    /// </summary>
    public enum ControlType_e
    {
        None,
        TextBox,
        ComboBox,
        NumericCtrl,
        CheckBox,
        RadioButton,
    };

    /// <summary>
    /// Numbered implicitly: None 0, List 1, Text 2, Excel 3.
    /// </summary>
    public enum DataSourceType_e
    {
        None,
        List,
        Text,
        Excel
    };
}
