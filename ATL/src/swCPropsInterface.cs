/*
 * Connects a native host to a WPF custom properties sheet in both directions. The host constructs
 * swCPropsInterface with a pointer to its wfxCPropsInterface and a parent window. The constructor
 * creates the sheet through customPropsSheetCreator, giving itself as the session, and hosts the
 * sheet in a child HwndSource. The non-virtual methods mostly fetch the sheet from
 * customPropsSheetCreator, do nothing when there is none, and copy native strings into managed
 * ones before forwarding. The virtual methods pass the stored interface pointer and their
 * arguments to Module1 functions of the same name. Dispose cleans up the sheet and destroys the
 * child window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using customPropsManaged;

public unsafe class swCPropsInterface : ISwSession, IDisposable
{
    /// <summary>
    /// Native interface supplied by the constructor; this class stores it and forwards it to
    /// Module1 but never frees it.
    /// </summary>
    unsafe wfxCPropsInterface* m_wfxInterface;
    /// <summary>
    /// Raw handle of the hosted child window, cast from m_hostedWnd.Handle; releaseResources sets
    /// it to null, and isPageVisible relies on that.
    /// </summary>
    HWND__* m_hostedHWnd;
    /// <summary>
    /// The child window that shows the sheet; m_hostedHWnd is its handle.
    /// </summary>
    System.Windows.Interop.HwndSource m_hostedWnd;

    /// <summary>
    /// WS_CHILD | WS_VISIBLE = 0x40000000 | 0x10000000 = 0x50000000, the style given to the hosted
    /// window so it is created as a visible child.
    /// </summary>
    const int WS_CHILD = 0x40000000;
    const int WS_VISIBLE = 0x10000000;

    /// <summary>
    /// Called by the native host with its interface and the window to show the pane in. Creates the
    /// sheet with this instance as its session and hosts it as a child window of parentWnd.
    /// </summary>
    public swCPropsInterface(wfxCPropsInterface* wfxInterface, IntPtr parentWnd)
    {
        // Stored before createSheet, so the pointer is already set if the sheet uses this session
        // while it is being created.
        m_wfxInterface = wfxInterface;
        // The sheet must exist before the window is built, because it becomes the window's
        // RootVisual.
        wpfCustomPropsSheet page = customPropsSheetCreator.createSheet(this);

        // The string is the window's name; setting ParentWindow makes the HwndSource a child of
        // the host's window rather than a top-level one.
        System.Windows.Interop.HwndSourceParameters wndParams = new System.Windows.Interop.HwndSourceParameters("customPropsSheet");
        wndParams.ParentWindow = parentWnd;
        wndParams.WindowStyle = WS_CHILD | WS_VISIBLE;
        m_hostedWnd = new System.Windows.Interop.HwndSource(wndParams);
        // Assigning RootVisual places the WPF sheet inside the native child window.
        m_hostedWnd.RootVisual = page;
        // The handle is cast once and kept as a native pointer for the Module1 window calls in
        // isPageVisible and setFocusOnHostedWnd.
        m_hostedHWnd = (HWND__*)m_hostedWnd.Handle;
    }

    /// <summary>
    /// Drops the sheet's layouts and destroys the hosted window.
    /// </summary>
    private void releaseResources()
    {
        // The sheet comes from customPropsSheetCreator, not from a field here, so cleanup acts on
        // whichever sheet it currently returns; this happens before the window is disposed.
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
            page.cleanupEverything();

        // Nulling both fields makes a second call skip the window step and makes isPageVisible
        // return 0 afterwards.
        if (m_hostedWnd != null)
        {
            m_hostedWnd.Dispose();
            m_hostedWnd = null;
        }
        m_hostedHWnd = null;
    }
    /// <summary>
    /// Like the methods that follow, it does nothing to a missing sheet. It ends with
    /// GC.KeepAlive(this), which keeps this object reachable until the call has finished.
    /// </summary>
    public void loadNullTemplate()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page!= null)
            page.loadLayoutNull();
        GC.KeepAlive(this);
    }

    public void loadPartTemplate(ATL.NativeString* fileName)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            // The NativeString pointer is reinterpreted as NativeStringRef* (both are 8 bytes),
            // and the text Module1.GetString returns is copied into a new managed string before
            // the sheet sees it. The other methods taking NativeString* follow the same steps.
            String str = new String(Module1.GetString((ATL.NativeStringRef*)fileName));
            page.loadLayoutPart(str);
        }
        GC.KeepAlive(this);
    }
    public void loadWeldmentTemplate(ATL.NativeString* fileName)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            String str = new String(Module1.GetString((ATL.NativeStringRef*)fileName));
            page.loadLayoutWeldment(str);
        }
        GC.KeepAlive(this);
    }
    public void loadAssyTemplate(ATL.NativeString* fileName)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            String str = new String(Module1.GetString((ATL.NativeStringRef*)fileName));

            page.loadLayoutAssy(str);
        }
        GC.KeepAlive(this);
    }
    public void loadDrawTemplate(ATL.NativeString* fileName)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            String str = new String(Module1.GetString((ATL.NativeStringRef*)fileName));
            page.loadLayoutDrawing(str);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// doctype is passed to the sheet untouched, together with the converted file name.
    /// </summary>
    public void loadMultiMode(int doctype, ATL.NativeString* filename)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            String str = new String(Module1.GetString((ATL.NativeStringRef*)filename));

            page.loadLayoutMultiMode(doctype, str);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// U1 marshalling makes the bool a one-byte value for native callers; the same holds for every
    /// bool marked this way below.
    /// </summary>
    public void saveDataToModel([MarshalAs(UnmanagedType.U1)] bool force) 
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            page.saveDataToModel(force);
        }
        GC.KeepAlive(this);
    }
    public void reloadSWPropsFromModel()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
            page.reloadSWProps();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Returns the sheet's page context, or 0 when no sheet exists; both paths call KeepAlive
    /// before returning.
    /// </summary>
    public int getActiveContext()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            int activeContext = page.getPageContext();
            GC.KeepAlive(this);
            return activeContext;
        }
        GC.KeepAlive(this);
        return 0;
    }
    /// <summary>
    /// Returns false when no sheet exists.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool isMultiMode()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            bool multiModeIsSet = page.isMultiMode();
            GC.KeepAlive(this);
            return multiModeIsSet;
        }
        GC.KeepAlive(this);
        return false;
    }
    /// <summary>
    /// Returns false when no sheet exists; otherwise the sheet's onProcessDimSelected result is
    /// returned unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool processDimSelected(String dimName)
    {

        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            bool okToContinue = page.onProcessDimSelected(dimName);
            GC.KeepAlive(this);
            return okToContinue;
        }
        GC.KeepAlive(this);
        return false;
    }
    public void showCustomPropsSheetMsg(ATL.NativeString* msg, int showButton)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            bool showBtn;
            String str = new String(Module1.GetString((ATL.NativeStringRef*)msg));
            // Any nonzero showButton becomes true: 0 gives false, while 1 or -5 give true.
            if (showButton == 0)
                showBtn = false;
            else
                showBtn = true;
            page.loadLayoutMsg(str,showBtn);
        }
        GC.KeepAlive(this);
    }
    public void clearPage()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
            page.clearPage();
        GC.KeepAlive(this);
    }
    public void garbageCollect()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
            page.garbageCollect();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Acts only while isPageVisible returns nonzero. When the window is hidden or gone, the
    /// request is dropped, not kept for later.
    /// </summary>
    public void enableMorePropsBtn([MarshalAs(UnmanagedType.U1)] bool yesNo)
    {
        if (isPageVisible() != 0)
        {
            wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
            if (page != null)
                page.enableMorePropsBtnExternal(yesNo);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// Returns 0 when no handle is held or Module1.IsWindow reports 0 for it. Otherwise it returns
    /// Module1.IsWindowVisible's result as is, so callers test for nonzero rather than for 1.
    /// </summary>
    public int isPageVisible()
    {

        int pageVisible = 0;

        // The null test comes first, so Module1.IsWindow is not called with the handle
        // releaseResources cleared.
        if (m_hostedHWnd != null && Module1.IsWindow(m_hostedHWnd) != 0)
            pageVisible = Module1.IsWindowVisible(m_hostedHWnd);
        GC.KeepAlive(this);
        return pageVisible;
    }
    public void loadNewTemplate( ATL.NativeString* filename)
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            String str = new String(Module1.GetString((ATL.NativeStringRef*)filename));

            page.loadNewTemplateFile(str);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Uses the same visibility gate as enableMorePropsBtn: while the page is not visible, the
    /// refresh is skipped.
    /// </summary>
    public void refreshCultureInfo()
    {
        if (isPageVisible() != 0)
        {
            wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
            if (page != null)
                page.refreshCultureInfo();
            GC.KeepAlive(this);
        }
    }
    public void setTextBoxWithFocusToNull()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
            page.setTextBoxWithFocusToNull();
        GC.KeepAlive(this);
    }
    public void updateColors()
    {
        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
            page.updateColors();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Copies the four native strings into the sheet's mass, volume, density and surface-area unit
    /// fields, in that order. The result is true whether or not a sheet existed.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool bwfxUpdateMass(ATL.NativeString* csMass, ATL.NativeString* csvalueVolume, ATL.NativeString* csvalueDensity, ATL.NativeString* csvalueSurfaceArea)
    {

        wpfCustomPropsSheet page = customPropsSheetCreator.getSheet();
        if (page != null)
        {
            String strMass = new String(Module1.GetString((ATL.NativeStringRef*)csMass));
            String strVolume = new String(Module1.GetString((ATL.NativeStringRef*)csvalueVolume));
            String strDensity = new String(Module1.GetString((ATL.NativeStringRef*)csvalueDensity));
            String strSA = new String(Module1.GetString((ATL.NativeStringRef*)csvalueSurfaceArea));
            page.strMassUnit = strMass;
            page.strVolumeUnit =strVolume;
            page.strDensityUnit = strDensity;
            page.strSurfaceAreaUnit = strSA;

        }
        GC.KeepAlive(this);
        return true;
    }
    /// <summary>
    /// The two ref strings go to Module1.getSWProperty, so any values it writes reach the caller;
    /// its bool result is returned unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool getSWProperty(String strProp, [MarshalAs(UnmanagedType.U1)]bool bFromActiveConfig,
                               int valueType, ref String unresolvedValOut, ref String resolvedValOut) 
    {
        bool rc = Module1.getSWProperty(m_wfxInterface, strProp, bFromActiveConfig, valueType, ref unresolvedValOut, ref  resolvedValOut);
        GC.KeepAlive(this);
        return rc;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isLinkedProp(String strProp, [MarshalAs(UnmanagedType.U1)]bool bFromActiveConfig)
    {
        bool rc = Module1.isLinkedProp(m_wfxInterface, strProp, bFromActiveConfig);
        GC.KeepAlive(this);
        return rc;
    }
    public virtual String getSWLinkedPropertyVal(string propName, string linkedName, [MarshalAs(UnmanagedType.U1)]bool bFromActiveConfig, ref string unresolvedValOut)
    {
        String retVal = Module1.getSWLinkedPropertyVal(m_wfxInterface, propName,  linkedName, bFromActiveConfig, ref unresolvedValOut);
        GC.KeepAlive(this);
        return retVal;
    }
    /// <summary>
    /// The caller's lists and the ref flag go straight to Module1.getSWLinkedProperties, so
    /// anything written to them lands in the caller's objects.
    /// </summary>
    public virtual void getSWLinkedProperties(String propName, String linkedName, [MarshalAs(UnmanagedType.U1)]bool bFromActiveConfig,
                                                                                          List<String> propVals,
                                                                                          List<String> propUnresolvedVals,
                                                                                          ref bool bAllAreSame
                                                                )
    {
        Module1.getSWLinkedProperties(m_wfxInterface, propName, linkedName, bFromActiveConfig, propVals, propUnresolvedVals, ref bAllAreSame);
        GC.KeepAlive(this);
    }
    public virtual void getSWProperties(String propName, [MarshalAs(UnmanagedType.U1)]bool bFromActiveConfig, int valTypeIn, List<String> propVals, ref bool bAllAreSame)
    {
        Module1.getSWProperties(m_wfxInterface, propName, bFromActiveConfig, valTypeIn, propVals,  ref bAllAreSame);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool isX64BitProcess( )
    {
        bool rc = Module1.isX64BitProcess(m_wfxInterface);
        GC.KeepAlive(this);
        return rc;
    }
    /// <summary>
    /// The four arrays are passed on as they are, with no check here that their lengths agree.
    /// </summary>
    public virtual unsafe void setSWProperties(String[] propNames,
                                           String[] propVals,
                                           int[] valTypes,
                                           bool[] applyTo
                                         )
    {
        Module1.setSWProperties(m_wfxInterface, propNames, propVals, valTypes, applyTo);
        GC.KeepAlive(this);
    }
    public virtual void showFilePropsDlg( )
    {
        Module1.showFilePropsDlg(m_wfxInterface);
    }
    public virtual void showMaterialPopup( int x,  int y)
    {
        Module1.showMaterialPopup(m_wfxInterface, x, y);
    }
    public virtual unsafe void setSWPropertiesMultiMode( String[]  propNames,
                                                String[] propVals,
                                                int[] valTypes,
                                                bool[] applyTo
                                              )
    {
        Module1.setSWPropertiesMultiMode(m_wfxInterface, propNames, propVals, valTypes, applyTo);
        GC.KeepAlive(this);
    }

    public virtual void getAllDocNames(List<String> docNames)
    {
        Module1.getAllDocNames(m_wfxInterface, docNames);
        GC.KeepAlive(this);
    }
    public virtual void getMSAccessDBStrings( String dbPathStr,
                                       String queryStr,
                                       List<String> itemNames
                                     )
    {
        Module1.getMSAccessDBStrings(m_wfxInterface, dbPathStr, queryStr, itemNames);
        GC.KeepAlive(this);
    }

    public virtual void setDocModified([MarshalAs(UnmanagedType.U1)]bool bIsMultiMode)
    {
        Module1.setDocModified(m_wfxInterface, bIsMultiMode);
        GC.KeepAlive(this);
    }
    public virtual String getResolvedDimValue(String dimName, [MarshalAs( UnmanagedType.U1)]bool bActiveConfig, String propName)
    {
        var ret = Module1.getResolvedDimValue(m_wfxInterface, dimName, bActiveConfig, propName);
        GC.KeepAlive(this);
        return ret;
    }
    public virtual String getTranslatedString(String nameIn)
    {
        String retVal = Module1.getTranslatedString(m_wfxInterface, nameIn);
        GC.KeepAlive(this);
        return retVal;
    }
    public virtual String getDimNameWithConfig(String nameIn)
    {
        String retVal = Module1.getDimNameWithConfig(m_wfxInterface, nameIn);
        GC.KeepAlive(this);
        return retVal;
    }

    public virtual void showPaneBuilderApp()
    {
        Module1.showPaneBuilderApp(m_wfxInterface);
    }
    /// <summary>
    /// Uses the stored raw handle, which is null once Dispose has run.
    /// </summary>
    public virtual void setFocusOnHostedWnd()
    {

        Module1.SetFocus(m_hostedHWnd);
        GC.KeepAlive(this);
    }
    public virtual void saveTemplateNameInDoc(String templatePath)
    {
        Module1.saveTemplateNameInDoc(m_wfxInterface, templatePath);
        GC.KeepAlive(this);
    }
    public virtual void showTemplateOptionsDilaog(String templatePath)
    {
        Module1.showTemplateOptionsDilaog(m_wfxInterface, templatePath);
        GC.KeepAlive(this);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool showLWSetToResolvedDlg(ref bool msgBoxShown)
    {

        bool ok = Module1.showLWSetToResolvedDlg(m_wfxInterface, ref msgBoxShown);
        GC.KeepAlive(this);
        return ok;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool shouldSaveChanges()
    {

        bool wantsToSave = Module1.shouldSaveChanges(m_wfxInterface);
        GC.KeepAlive(this);
        return wantsToSave;
    }
    public virtual void wantDimSelNotification([MarshalAs(UnmanagedType.U1)]bool yesNo)
    {

        Module1.wantDimSelNotification(m_wfxInterface, yesNo);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// When no interface is set, the refresh is skipped.
    /// </summary>
    public virtual void refreshPage()
    {
        if (m_wfxInterface != null)
            Module1.refreshPage(m_wfxInterface);

        GC.KeepAlive(this);
    }
    public virtual int getThemeColor(String iColorName)
    {
        int retVal = Module1.getThemeColor(m_wfxInterface, iColorName);
        GC.KeepAlive(this);
        return retVal;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool is3DExperienceCompatible()
    {
        bool rc = Module1.is3DExperienceCompatible(m_wfxInterface);
        GC.KeepAlive(this);
        return rc;
    }

    /// <summary>
    /// Only the disposing path releases anything; with false it does nothing.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
    {
	    if (disposing)
	    {
		    releaseResources();
	    }
    }
    /// <summary>
    /// Releases through Dispose(true). Calling Dispose again reruns releaseResources, where the
    /// window step is skipped because the field is already null.
    /// </summary>
    public void Dispose()
    {
	    Dispose(true);
	    // This object will be cleaned up by the Dispose method.
	    // Therefore, you should call GC.SupressFinalize to
	    // take this object off the finalization queue
	    // and prevent finalization code for this object
	    // from executing a second time.
	    GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
