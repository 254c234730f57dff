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
    public static char* gp(ATL.NativeStringRef* value)
    {
        return *(char**)value;
    }

    /// <summary>
    /// The text belongs to whoever made the native string, so nothing is freed.
    /// </summary>
    public static void gn(ATL.NativeString* value)
    {
    }

    // getSWProperty
    public static bool cx(wfxCPropsInterface* host, string propName, bool bFromActiveConfig, int valueType, ref string unresolvedValOut, ref string resolvedValOut)
    {
        string value;
        if (!s_properties.TryGetValue(propName, out value))
            return false;
        unresolvedValOut = value;
        resolvedValOut = value;
        return true;
    }

    // isLinkedProp: stored values are plain text, never links.
    public static bool cy(wfxCPropsInterface* host, string propName, bool bFromActiveConfig)
    {
        return false;
    }

    // getSWLinkedPropertyVal
    public static string cz(wfxCPropsInterface* host, string propName, string linkedName, bool bFromActiveConfig, ref string unresolvedValOut)
    {
        string value;
        s_properties.TryGetValue(propName, out value);
        unresolvedValOut = value ?? string.Empty;
        return unresolvedValOut;
    }

    // getSWLinkedProperties: one value per document, all the same since there is one document.
    public static void di(wfxCPropsInterface* host, string propName, string linkedName, bool bFromActiveConfig, List<string> propVals, List<string> propUnresolvedVals, ref bool bAllAreSame)
    {
        dj(host, propName, bFromActiveConfig, 0, propVals, ref bAllAreSame);
        propUnresolvedVals.AddRange(propVals);
    }

    // getSWProperties: one value per document, "" where it lacks the property.
    public static void dj(wfxCPropsInterface* host, string propName, bool bFromActiveConfig, int valTypeIn, List<string> propVals, ref bool bAllAreSame)
    {
        string value;
        s_properties.TryGetValue(propName, out value);
        List<string> docNames = new List<string>();
        dk(host, docNames);
        foreach (string docName in docNames)
            propVals.Add(value ?? string.Empty);
        bAllAreSame = true;
    }

    // isX64BitProcess
    public static bool dm(wfxCPropsInterface* host)
    {
        return Environment.Is64BitProcess;
    }

    // setSWProperties
    public static void da(wfxCPropsInterface* host, string[] propNames, string[] propVals, int[] valTypes, bool[] applyTo)
    {
        for (int i = 0; i < propNames.Length; i++)
            s_properties[propNames[i]] = propVals[i];
    }

    // setSWPropertiesMultiMode: the one document takes every value.
    public static void db(wfxCPropsInterface* host, string[] propNames, string[] propVals, int[] valTypes, bool[] applyTo)
    {
        da(host, propNames, propVals, valTypes, applyTo);
    }

    // showFilePropsDlg
    public static void dc(wfxCPropsInterface* host)
    {
        Console.WriteLine("showFilePropsDlg");
    }

    // showMaterialPopup
    public static void dh(wfxCPropsInterface* host, int x, int y)
    {
        Console.WriteLine("showMaterialPopup");
    }

    // getAllDocNames
    public static void dk(wfxCPropsInterface* host, List<string> docNames)
    {
        docNames.Add(DocumentName);
    }

    // getMSAccessDBStrings: the host's database reader is not here, so no items come back.
    public static void dl(wfxCPropsInterface* host, string dbPathStr, string queryStr, List<string> itemNames)
    {
    }

    // setDocModified
    public static void dn(wfxCPropsInterface* host, bool bIsMultiMode)
    {
        Console.WriteLine("setDocModified");
    }

    // getResolvedDimValue: no model, so the name comes back as it is.
    public static string dr(wfxCPropsInterface* host, string dimName, bool bActiveConfig, string propName)
    {
        return dimName;
    }

    // getTranslatedString: "" for a key the table does not hold.
    public static string ds(wfxCPropsInterface* host, string nameIn)
    {
        string text;
        return s_strings.TryGetValue(nameIn, out text) ? text : string.Empty;
    }

    // getDimNameWithConfig
    public static string dt(wfxCPropsInterface* host, string nameIn)
    {
        return nameIn;
    }

    // showPaneBuilderApp
    public static void dd(wfxCPropsInterface* host)
    {
        Console.WriteLine("showPaneBuilderApp");
    }

    // saveTemplateNameInDoc
    public static void dv(wfxCPropsInterface* host, string templatePath)
    {
        Console.WriteLine("saveTemplateNameInDoc");
    }

    // showTemplateOptionsDilaog
    public static void de(wfxCPropsInterface* host, string templatePath)
    {
        Console.WriteLine("showTemplateOptionsDilaog");
    }

    // showLWSetToResolvedDlg: the one document is never lightweight, so no dialog is shown.
    public static bool df(wfxCPropsInterface* host, ref bool msgBoxShown)
    {
        msgBoxShown = false;
        return false;
    }

    // shouldSaveChanges: the host would ask; the stand-in always saves.
    public static bool dg(wfxCPropsInterface* host)
    {
        Console.WriteLine("shouldSaveChanges");
        return true;
    }

    // wantDimSelNotification: there is no model to select dimensions in.
    public static void dq(wfxCPropsInterface* host, bool yesNo)
    {
    }

    // refreshPage: loads the active template again; the sheet reuses its layout and fills the
    // controls from the document.
    public static void du(wfxCPropsInterface* host)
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

    // getThemeColor: no theme, so the sheet keeps its own brushes.
    public static int dp(wfxCPropsInterface* host, string iColorName)
    {
        return -1;
    }

    // is3DExperienceCompatible
    public static bool dy(wfxCPropsInterface* host)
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
