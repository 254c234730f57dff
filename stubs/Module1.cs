// Stand-in for the native host's side of the bridge (Module1), which lives in the CAD program that
// loads the pane; that program is not rebuilt here. It keeps one open document's custom properties
// in memory: the set calls store them and the get calls read them back, the stored text being both
// the unresolved and the resolved value; the multi-document calls give one value per document, ""
// where it lacks the property. Its string table holds plain English texts for the keys the pane
// asks for. Calls that would open a host dialog or popup, refresh the page or mark the document
// modified write one line naming the call to standard output; the page refresh then loads the
// active template again, so the page shows the stored values.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using customPropsManaged;

internal static unsafe class Module1
{
    const string DocumentName = "Document1";

    static readonly Dictionary<string, string> s_properties = new Dictionary<string, string>();

    static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>
    {
        { "cp_Create_Now", "Create Now" },
        { "cp_More_Properties", "More Properties..." },
        { "cp_Open_File_For_Props", "Open a document to see its custom properties." },
        { "cp_Selected_Items", "Selected items" },
        { "cp_applyButton_Text", "Apply" },
        { "cp_apply_all_configurations", "Applies to all configurations" },
        { "cp_apply_custom_property", "Applies to the document's custom properties" },
        { "cp_apply_this_configuration", "Applies to this configuration" },
        { "cp_assy_template_not_found", "No assembly template was found." },
        { "cp_draw_template_not_found", "No drawing template was found." },
        { "cp_error_reading_template_file", "The template file {0} could not be read." },
        { "cp_multi_doc_types_selected", "Documents of different types are selected." },
        { "cp_multi_mode_multi_templ", "The selected documents use different templates." },
        { "cp_part_template_not_found", "No part template was found." },
        { "cp_propvalue_not_same_in_all_config", "The value differs across configurations" },
        { "cp_resetButton_Text", "Reset" },
        { "cp_template_Options", "Template options" },
        { "cp_welcome_property_tab_builder", "Property Tab Builder" },
    };

    /// <summary>
    /// The UTF-16 text pointer that the 8-byte native string holds.
    /// </summary>
    public static char* GetString(ATL.NativeStringRef* value)
    {
        return *(char**)value;
    }

    /// <summary>
    /// The text belongs to whoever made the native string, so nothing is freed.
    /// </summary>
    public static void ReleaseBuffer(ATL.NativeString* value)
    {
    }

    public static bool getSWProperty(wfxCPropsInterface* host, string propName, bool bFromActiveConfig, int valueType, ref string unresolvedValOut, ref string resolvedValOut)
    {
        string value;
        if (!s_properties.TryGetValue(propName, out value))
            return false;
        unresolvedValOut = value;
        resolvedValOut = value;
        return true;
    }

    // Stored values are plain text, never links.
    public static bool isLinkedProp(wfxCPropsInterface* host, string propName, bool bFromActiveConfig)
    {
        return false;
    }

    public static string getSWLinkedPropertyVal(wfxCPropsInterface* host, string propName, string linkedName, bool bFromActiveConfig, ref string unresolvedValOut)
    {
        string value;
        s_properties.TryGetValue(propName, out value);
        unresolvedValOut = value ?? string.Empty;
        return unresolvedValOut;
    }

    // One value per document, all the same since there is one document.
    public static void getSWLinkedProperties(wfxCPropsInterface* host, string propName, string linkedName, bool bFromActiveConfig, List<string> propVals, List<string> propUnresolvedVals, ref bool bAllAreSame)
    {
        getSWProperties(host, propName, bFromActiveConfig, 0, propVals, ref bAllAreSame);
        propUnresolvedVals.AddRange(propVals);
    }

    // One value per document, "" where it lacks the property.
    public static void getSWProperties(wfxCPropsInterface* host, string propName, bool bFromActiveConfig, int valTypeIn, List<string> propVals, ref bool bAllAreSame)
    {
        string value;
        s_properties.TryGetValue(propName, out value);
        List<string> docNames = new List<string>();
        getAllDocNames(host, docNames);
        foreach (string docName in docNames)
            propVals.Add(value ?? string.Empty);
        bAllAreSame = true;
    }

    public static bool isX64BitProcess(wfxCPropsInterface* host)
    {
        return Environment.Is64BitProcess;
    }

    public static void setSWProperties(wfxCPropsInterface* host, string[] propNames, string[] propVals, int[] valTypes, bool[] applyTo)
    {
        for (int i = 0; i < propNames.Length; i++)
            s_properties[propNames[i]] = propVals[i];
    }

    // The one document takes every value.
    public static void setSWPropertiesMultiMode(wfxCPropsInterface* host, string[] propNames, string[] propVals, int[] valTypes, bool[] applyTo)
    {
        setSWProperties(host, propNames, propVals, valTypes, applyTo);
    }

    public static void showFilePropsDlg(wfxCPropsInterface* host)
    {
        Console.WriteLine("showFilePropsDlg");
    }

    public static void showMaterialPopup(wfxCPropsInterface* host, int x, int y)
    {
        Console.WriteLine("showMaterialPopup");
    }

    public static void getAllDocNames(wfxCPropsInterface* host, List<string> docNames)
    {
        docNames.Add(DocumentName);
    }

    // The host's database reader is not here, so no items come back.
    public static void getMSAccessDBStrings(wfxCPropsInterface* host, string dbPathStr, string queryStr, List<string> itemNames)
    {
    }

    public static void setDocModified(wfxCPropsInterface* host, bool bIsMultiMode)
    {
        Console.WriteLine("setDocModified");
    }

    // No model, so the name comes back as it is.
    public static string getResolvedDimValue(wfxCPropsInterface* host, string dimName, bool bActiveConfig, string propName)
    {
        return dimName;
    }

    // "" for a key the table does not hold.
    public static string getTranslatedString(wfxCPropsInterface* host, string nameIn)
    {
        string text;
        return s_strings.TryGetValue(nameIn, out text) ? text : string.Empty;
    }

    public static string getDimNameWithConfig(wfxCPropsInterface* host, string nameIn)
    {
        return nameIn;
    }

    public static void showPaneBuilderApp(wfxCPropsInterface* host)
    {
        Console.WriteLine("showPaneBuilderApp");
    }

    public static void saveTemplateNameInDoc(wfxCPropsInterface* host, string templatePath)
    {
        Console.WriteLine("saveTemplateNameInDoc");
    }

    public static void showTemplateOptionsDilaog(wfxCPropsInterface* host, string templatePath)
    {
        Console.WriteLine("showTemplateOptionsDilaog");
    }

    // The one document is never lightweight, so no dialog is shown.
    public static bool showLWSetToResolvedDlg(wfxCPropsInterface* host, ref bool msgBoxShown)
    {
        msgBoxShown = false;
        return false;
    }

    // The host would ask; the stand-in always saves.
    public static bool shouldSaveChanges(wfxCPropsInterface* host)
    {
        Console.WriteLine("shouldSaveChanges");
        return true;
    }

    // There is no model to select dimensions in.
    public static void wantDimSelNotification(wfxCPropsInterface* host, bool yesNo)
    {
    }

    // Loads the active template again; the sheet reuses its layout and fills the controls from
    // the document.
    public static void refreshPage(wfxCPropsInterface* host)
    {
        Console.WriteLine("refreshPage");
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        CPPageLayout layout = page == null ? null : page.getActivePageLayout();
        if (layout == null)
            return;
        string file = layout.TemplateFile;
        if (page.isMultiMode())
            page.loadLayoutMultiMode(page.getPageContext(), file);
        else if (page.getPageContext() == (int)pageContext_e.e_Part)
            page.loadLayoutPart(file);
        else if (page.getPageContext() == (int)pageContext_e.e_Assy)
            page.loadLayoutAssy(file);
        else if (page.getPageContext() == (int)pageContext_e.e_Drawing)
            page.loadLayoutDrawing(file);
        else
            page.loadLayoutWeldment(file);
    }

    // No theme, so the sheet keeps its own brushes.
    public static int getThemeColor(wfxCPropsInterface* host, string iColorName)
    {
        return -1;
    }

    public static bool is3DExperienceCompatible(wfxCPropsInterface* host)
    {
        return false;
    }

    [DllImport("user32.dll")]
    public static extern int IsWindow(HWND__* hWnd);

    [DllImport("user32.dll")]
    public static extern int IsWindowVisible(HWND__* hWnd);

    [DllImport("user32.dll")]
    public static extern HWND__* SetFocus(HWND__* hWnd);
}
