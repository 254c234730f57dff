// Stand-in for the native host's side of the bridge (Module1), which lives in the CAD program that
// loads the pane; that program is not rebuilt here. It keeps one open document's custom properties
// in memory: the set calls store them and the get calls read them back, the stored text being both
// the unresolved and the resolved value. Calls that would open a host dialog or popup, refresh the
// page or mark the document modified write one line naming the call to standard output.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class Module1
{
    const string DocumentName = "Document1";

    static readonly Dictionary<string, string> s_properties = new Dictionary<string, string>();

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

    // getSWLinkedProperties: the one document's value, so all are the same.
    public static void di(wfxCPropsInterface* host, string propName, string linkedName, bool bFromActiveConfig, List<string> propVals, List<string> propUnresolvedVals, ref bool bAllAreSame)
    {
        string value;
        if (s_properties.TryGetValue(propName, out value))
        {
            propVals.Add(value);
            propUnresolvedVals.Add(value);
        }
        bAllAreSame = true;
    }

    // getSWProperties
    public static void dj(wfxCPropsInterface* host, string propName, bool bFromActiveConfig, int valTypeIn, List<string> propVals, ref bool bAllAreSame)
    {
        string value;
        if (s_properties.TryGetValue(propName, out value))
            propVals.Add(value);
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

    // getTranslatedString: no translations, so the sheet keeps its English captions.
    public static string ds(wfxCPropsInterface* host, string nameIn)
    {
        return string.Empty;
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

    // refreshPage
    public static void du(wfxCPropsInterface* host)
    {
        Console.WriteLine("refreshPage");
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
