/*
 * Hosts the custom-properties page as a WPF user control. For each document context (part,
 * assembly, drawing, weldment) it keeps a page layout built from a template file, plus
 * multi-select layouts for part, assembly and weldment, and it shows message pages when no layout
 * applies. The session object supplies translations, theme colors, dimension values and dialogs,
 * and it must be set before the control loads. m_PageContext and m_bMultiMode together choose the
 * active layout in getActivePageLayout, and apply, save, reload, visibility and child-control
 * lookups all go through that choice. loadNewTemplateFile chooses the context from the template's
 * extension.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace customPropsManaged
{
    // Interaction logic for wpfCustomPropsSheet.xaml
    public partial class wpfCustomPropsSheet : UserControl
    {
        /// <summary>
        /// Host contexts other than a document page; PM_CONTEXT lies outside every pageContext_e
        /// value.
        /// </summary>
        public enum SwContext_e
        {
            PM_CONTEXT = 5
        }

        /// <summary>
        /// Host session; it is null until the SwSessionInterface property is assigned, so every
        /// method that calls it depends on that assignment.
        /// </summary>
        private ISwSession                          m_SwSessionInterface;
        /// <summary>
        /// Single-select layouts, one per context. Each is reused while its TemplateFile still
        /// matches the requested file.
        /// </summary>
        private CPPageLayout                        m_PageLayoutPart;
        private CPPageLayout                        m_PageLayoutAssy;
        private CPPageLayout                        m_PageLayoutDraw;
        /// <summary>
        /// Multi-select layouts. No drawing variant exists, because drawings always load in single
        /// mode.
        /// </summary>
        private CPPageLayout                        m_PageLayoutPartMulti;
        private CPPageLayout                        m_PageLayoutAssyMulti;
        private CPPageLayout                        m_PageLayoutWeldment;
        private CPPageLayout                        m_PageLayoutWeldmentMulti;
        private pageContext_e                       m_PageContext;
        private bool                                m_bMultiMode;
        private bool                                m_bDirty;
        private wpfCPTextBoxCtrl                    m_textBoxWithFocus;
        private wpfCPReadOnlyListBox                m_DocsListBox;
        private ResourceDictionary                  m_taskpaneResDictionary = new ResourceDictionary();
        private ResourceDictionary                  m_commonResDictionary = new ResourceDictionary();
        private bool                                isMultipleTemplates;
        /// <summary>
        /// Context passed to loadLayoutMsgCombo. loadLayoutMsg reads it only while
        /// isMultipleTemplates is true.
        /// </summary>
        private int                                 m_cntxt = 0;
        public string                               strMassUnit;
        public string                               strVolumeUnit;
        public string                               strDensityUnit;
        public string                               strSurfaceAreaUnit;
        /// <summary>
        /// Prefix joined directly to a combo item's text in OnSelectionChanged, so it must end with
        /// a path separator.
        /// </summary>
        public string                               m_foldername;

        public wpfCustomPropsSheet()
        {
            this.InitializeComponent();

            // The More Properties and Options buttons start disabled until a layout loads.
            enableMorePropsButton(false);
            this.Loaded += new System.Windows.RoutedEventHandler(this.onLoaded);

            try
            {
                m_taskpaneResDictionary.Source = new Uri("pack://siteoforigin:,,,/taskpane_resourcedictionary.xaml", UriKind.RelativeOrAbsolute);
                this.Resources.MergedDictionaries.Add(m_taskpaneResDictionary);

                m_commonResDictionary.Source = new Uri("pack://siteoforigin:,,,/commonresdictionary.xaml", UriKind.RelativeOrAbsolute);
                this.Resources.MergedDictionaries.Add(m_commonResDictionary);

                // The session cannot be set yet inside the constructor, so this call returns
                // straight away. Theme colors are applied again later, once layouts are built.
                updateColors();

                strMassUnit = "";
                refreshCultureInfo();
            }
            catch (Exception)
            {
            }
        }
        public void updateColors()
        {
            if (SwSessionInterface == null)
                return;

            // A negative value means the host gave no color, and the current brush is kept.
            // Otherwise the value is a Win32 COLORREF, converted to an opaque WPF color; alpha is
            // not carried over.
            int clr = SwSessionInterface.getThemeColor("manager_back_clr");
            if (clr >= 0)
            {
                System.Drawing.Color c = System.Drawing.ColorTranslator.FromWin32(clr);
                this.Resources["TaskPane_BGBrush"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B));
                this.Resources["TaskPane_GBbgBrush"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B));
                this.Resources["TaskPane_GBHeaderBrush"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B));
            }

            clr = SwSessionInterface.getThemeColor("comman_text_clr");
            if (clr >= 0)
            {
                System.Drawing.Color c = System.Drawing.ColorTranslator.FromWin32(clr);
                this.Resources["TaskPane_EnabledTextBrush"] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B));
            }
        }

        /// <summary>
        /// Builds the cached layout for the context only if none exists or its template file
        /// differs. The comparison is case sensitive. e_None matches no branch and returns true
        /// without building anything. It returns false only when building throws.
        /// </summary>
        public bool InitializeLayout(pageContext_e e_Context, string filename)
        {
            try
            {
                if (e_Context == pageContext_e.e_Part)
                {
                    if (m_PageLayoutPart == null ||
                        m_PageLayoutPart.TemplateFile != filename)
                    {
                        m_PageLayoutPart = new CPPageLayout(this, filename);
                        m_PageLayoutPart.InitializeLayout(filename);
                        updateColors();
                    }
                }
                else if (e_Context == pageContext_e.e_Assy)
                {
                    if (m_PageLayoutAssy == null ||
                        m_PageLayoutAssy.TemplateFile != filename)
                    {
                        m_PageLayoutAssy = new CPPageLayout(this, filename);
                        m_PageLayoutAssy.InitializeLayout(filename);
                        updateColors();
                    }
                }
                else if (e_Context == pageContext_e.e_Drawing)
                {
                    if (m_PageLayoutDraw == null ||
                        m_PageLayoutDraw.TemplateFile != filename)
                    {
                        m_PageLayoutDraw = new CPPageLayout(this, filename);
                        m_PageLayoutDraw.InitializeLayout(filename);
                        updateColors();
                    }
                }
                else if (e_Context == pageContext_e.e_Weld)
                {
                    if (m_PageLayoutWeldment == null ||
                        m_PageLayoutWeldment.TemplateFile != filename)
                    {
                        m_PageLayoutWeldment = new CPPageLayout(this, filename);
                        m_PageLayoutWeldment.InitializeLayout(filename);
                        updateColors();
                    }
                }
            }
            catch (Exception)
            {
                // The session is assumed to be set here; this path also needs a translated format
                // string with a {0} slot for the file name.
                string warning = SwSessionInterface.getTranslatedString("cp_error_reading_template_file");
                string msgWarning = string.Format(warning, filename);
                // The layout that failed half way is dropped with the others, so the next load of
                // this template reads it again instead of reusing it.
                cleanupEverything();
                // loadLayoutMsg also resets the context to e_None, so the failed context is no
                // longer active.
                loadLayoutMsg(msgWarning, false);
                updateColors();
                return false;
            }

            return true;
        }

        public ISwSession SwSessionInterface
        {
            get { return m_SwSessionInterface; }
            set { m_SwSessionInterface = value; }
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Clearing the focused text box ends any pending dimension link, so
            // onProcessDimSelected ignores later picks.
            TextBoxWithFocus = null;
        }
        private void OnOpenPropertyTabBuilder(object sender, RoutedEventArgs e)
        {
            SwSessionInterface.showPaneBuilderApp();
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetUserDefaultLocaleName", ExactSpelling = true)]
        private static extern int GetUserDefaultLocaleName(byte[] lpLocaleName, int cchLocaleName);

        private void OnOptions(object sender, RoutedEventArgs e)
        {
            // With no active layout, an empty template name is passed to the options dialog.
            CPPageLayout pageLayout = getActivePageLayout();
            if(pageLayout != null)
                SwSessionInterface.showTemplateOptionsDilaog(pageLayout.TemplateFile);
            else
                SwSessionInterface.showTemplateOptionsDilaog("");
        }     
              
        private void OnMoreProps(object sender, RoutedEventArgs e)
        {
            TextBoxWithFocus = null;
            // Acts only for Button senders, and does nothing on a message page (context e_None).
            if (sender is Button)
            {
                if (m_PageContext == pageContext_e.e_None)
                    return;

                SwSessionInterface.showFilePropsDlg();
            }
        }

        private void OnApplyButton(object sender, RoutedEventArgs e)
        {
            TextBoxWithFocus = null;
            // Dirty is cleared before the context check, so it is cleared even when nothing is
            // committed.
            Dirty = false;
            // Commit the data:
            if (sender is Button)
            {
                if (m_PageContext == pageContext_e.e_None)
                    return;
                

                CPPageLayout activepageLayout = getActivePageLayout();
                if (activepageLayout != null)
                    activepageLayout.commitToSW(true, false);
            }
        }

        private void OnResetButton(object sender, RoutedEventArgs e)
        {
            TextBoxWithFocus = null;
            if (sender is Button)
            {
                if (m_PageContext == pageContext_e.e_None)
                    return;

                // The session rebuilds the page from the document; only then is the dirty flag
                // cleared.
                SwSessionInterface.refreshPage();
                Dirty = false;
            }
        }
        
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Each label starts with an English fallback, which is replaced only when the
            // translation is non-empty. SwSessionInterface must be set before Loaded fires, or
            // these calls throw.
            MorePropsBtn.Content = "More Properties...";
            string string_morepropbtn_val = SwSessionInterface.getTranslatedString("cp_More_Properties");
            if (!string_morepropbtn_val.Equals(string.Empty))
            {
                MorePropsBtn.Content = string_morepropbtn_val;
            }

            ApplyBtn.Content = "Apply" ;
            string string_applybtn_val = SwSessionInterface.getTranslatedString("cp_applyButton_Text");
            if (!string_applybtn_val.Equals(string.Empty))
            {
                ApplyBtn.Content = string_applybtn_val;
            }

            ResetBtn.Content = "Reset";
            string string_resetbtn_val = SwSessionInterface.getTranslatedString("cp_resetButton_Text");
            if (!string_resetbtn_val.Equals(string.Empty))
            {
                ResetBtn.Content = string_resetbtn_val;
            }
            TextBlock op_tooltip = new TextBlock();
            op_tooltip.Text = SwSessionInterface.getTranslatedString("cp_template_Options");
            OptionsBtn.ToolTip = op_tooltip;

        }

        /// <summary>
        /// Enables the control itself and then, for part, assembly and drawing only, makes its
        /// enabled state follow yesNo; weldment and e_None stay enabled. Apply follows yesNo, and
        /// Reset is enabled only when there are unsaved edits as well. Example: in multi mode with
        /// yesNo true, Apply is enabled, and More Properties and Options keep whatever state they
        /// had. Disabling always reaches those two buttons.
        /// </summary>
        public void enableMorePropsBtnExternal(bool yesNo)
        {
            IsEnabled = true;
            if (m_PageContext == pageContext_e.e_Part || m_PageContext == pageContext_e.e_Assy
                || m_PageContext == pageContext_e.e_Drawing)
            {
                this.IsEnabled = yesNo;
            }

            ApplyBtn.IsEnabled = yesNo;
            ResetBtn.IsEnabled = (yesNo && Dirty);

            if (m_PageContext == pageContext_e.e_None && yesNo)
                return;

            if (m_bMultiMode  && yesNo)
                return;
            MorePropsBtn.IsEnabled = yesNo;
            OptionsBtn.IsEnabled = yesNo;
        }

        public void saveDataToModel(bool force)
        {
            CPPageLayout activepageLayout = getActivePageLayout();
            if (activepageLayout != null)
                activepageLayout.commitToSW(force, true);
        }

        /// <summary>
        /// Pending edits are committed before the reload, so they are not lost. Dirty is cleared
        /// even when there is no active layout.
        /// </summary>
        public void reloadSWProps()
        {
            CPPageLayout activepageLayout = getActivePageLayout();
            if (activepageLayout != null)
            {
                activepageLayout.commitToSW(false, true);

                // Now reload from SW:
                activepageLayout.reloadSWProps();
            }

            Dirty = false;
        }

        public void loadLayoutPart(string filename)
        {
            IsEnabled = true;
            // Mode and context are set before the layout is built: child controls created
            // meanwhile find their list through getActivePageLayout, which reads these two fields.
            m_bMultiMode = false;
            m_PageContext = pageContext_e.e_Part;

            if (InitializeLayout(pageContext_e.e_Part, filename))
            {
                // On failure, InitializeLayout has already replaced the page with an error
                // message, so nothing is loaded here.
                m_PageLayoutPart.LoadLayout(CPPage);
                enableMorePropsButton(true);
            }
        }

        public void loadLayoutWeldment(string filename)
        {
            IsEnabled = true;
            m_bMultiMode = false;
            m_PageContext = pageContext_e.e_Weld;

            if (InitializeLayout(pageContext_e.e_Weld, filename))
            {
                m_PageLayoutWeldment.LoadLayout(CPPage);
                enableMorePropsButton(true);
            }
        }

        public void loadLayoutAssy(string filename)
        {
            IsEnabled = true;
            m_bMultiMode = false;
            m_PageContext = pageContext_e.e_Assy;

            if (InitializeLayout(pageContext_e.e_Assy, filename))
            {
                m_PageLayoutAssy.LoadLayout(CPPage);
                enableMorePropsButton(true);
            }
        }

        public void loadLayoutDrawing(string filename)
        {
            IsEnabled = true;
            m_bMultiMode = false;
            m_PageContext = pageContext_e.e_Drawing;

            if (InitializeLayout(pageContext_e.e_Drawing, filename))
            {
                m_PageLayoutDraw.LoadLayout(CPPage);
                enableMorePropsButton(true);
            }
        }

        public void loadLayoutNull()
        {
            IsEnabled = true;
            m_bMultiMode = false;
            m_PageContext = pageContext_e.e_None;

            // With e_None, InitializeLayout touches no layout and returns true, so the page is
            // always cleared here.
            if (InitializeLayout(pageContext_e.e_None, ""))
            {
                clearAllChildren();
                enableMorePropsButton(false);
                Dirty = false; 
            }
        }

        /// <summary>
        /// Empties the page and the control maps but keeps every layout object cached, unlike
        /// cleanupEverything and clearPage, which also drop them.
        /// </summary>
        public void clearAllChildren()
        {
            CPPage.Children.Clear();


            try
            {
                // Excel resources are released through a static call on CPComboBox; any error is
                // ignored so the rest of the cleanup still runs.
                CPComboBox.excelRelease();
            }
            catch (Exception)
            {
            }



            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutPart);
            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutAssy);
            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutDraw);
            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutPartMulti);
            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutAssyMulti);
            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutWeldment);
            CLEAR_PAGE_LAYOUT_CTRL_MAP(ref m_PageLayoutWeldmentMulti);

            garbageCollect();

            TextBoxWithFocus = null;
        }

        public void clearPage()
        {
            // Drops every cached layout so the next load reads its template again; loadLayoutNull
            // then clears the page.
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutPart);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutAssy);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutDraw);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutPartMulti);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutAssyMulti);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutWeldment);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutWeldmentMulti);

            loadLayoutNull();
        }

        public void garbageCollect()
        {
            // Forces a full collection so that the objects of released layouts are reclaimed
            // straight away.
            GC.Collect();
        }

        public void loadLayoutMsg(string msgIn, bool bShowBtn)
        {
            // A message page always starts with no context and no multi mode. Only the
            // fall-through branch below can restore a context.
            m_bMultiMode = false;
            m_PageContext = pageContext_e.e_None;
            string string_multitypesvalue = SwSessionInterface.getTranslatedString("cp_multi_doc_types_selected");
            string string_multimode = SwSessionInterface.getTranslatedString("cp_multi_mode_multi_templ");

            clearAllChildren();

            // Message pages default to disabled buttons. Only a message from loadLayoutMsgCombo
            // that is not one of the known translated messages enables them and restores a part,
            // assembly or drawing context.
            if (!isMultipleTemplates)
            {
                enableMorePropsButton(false);
            }
            else if (isMultipleTemplates && msgIn.Equals(string_multitypesvalue))
            {
                enableMorePropsButton(false);
            }
            else if (isMultipleTemplates && msgIn.Equals(string_multimode))
            {
                enableMorePropsButton(false);
            }
            else if (isMultipleTemplates && findTemplate(msgIn))
            {
                enableMorePropsButton(false);
            }
            else
            {
                enableMorePropsButton(true);
                if (m_cntxt == (int)pageContext_e.e_Part)
                {
                    m_PageContext = pageContext_e.e_Part;
                }
                else if (m_cntxt == (int)pageContext_e.e_Assy)
                {
                    m_PageContext = pageContext_e.e_Assy;
                }
                else if (m_cntxt == (int)pageContext_e.e_Drawing)
                {
                    m_PageContext = pageContext_e.e_Drawing;
                }
            }
            // The message text is always shown first. The optional buttons follow it, and both of
            // them open the property tab builder.
            wpfCPMsgBoxCtrl msgBox = new wpfCPMsgBoxCtrl();
            msgBox.setText(msgIn);
            msgBox.Margin = new Thickness(5, 5, 5, 5);
            CPPage.Children.Add(msgBox);

            if (bShowBtn)
            {
                System.Windows.Controls.Button createNowBtn = new System.Windows.Controls.Button();
                createNowBtn.Content = SwSessionInterface.getTranslatedString("cp_Create_Now");
                createNowBtn.Width = 150;
                createNowBtn.Height = 30;
                createNowBtn.Margin = new Thickness(5, 5, 5, 5);
                CPPage.Children.Add(createNowBtn);
                createNowBtn.Click += new System.Windows.RoutedEventHandler(this.OnOpenPropertyTabBuilder);

            }
            string string_openFileForProps = SwSessionInterface.getTranslatedString("cp_Open_File_For_Props");
            // This button appears only when the message is exactly the translated
            // open-file-for-properties text.
            if (msgIn.Equals(string_openFileForProps))
            {
                System.Windows.Controls.Button pptBuilderBtn = new System.Windows.Controls.Button();
                pptBuilderBtn.Content = SwSessionInterface.getTranslatedString("cp_welcome_property_tab_builder");
                pptBuilderBtn.Width = 150;
                pptBuilderBtn.Height = 30;
                pptBuilderBtn.Margin = new Thickness(5, 5, 5, 5);
                CPPage.Children.Add(pptBuilderBtn);
                pptBuilderBtn.Click += new System.Windows.RoutedEventHandler(this.OnOpenPropertyTabBuilder);
            }
        }

        /// <summary>
        /// The two flags are set before calling loadLayoutMsg because that method reads them. Multi
        /// mode is applied after the call because loadLayoutMsg resets it to false. The combo lists
        /// file names only, and picking one loads m_foldername plus that name. The handler is
        /// attached before the items are added; adding items selects nothing, so no template loads
        /// until the user picks one.
        /// </summary>
        public void loadLayoutMsgCombo(string msgIn, string folderName, ref List<string> fileNames,int cntxt, bool bForMultiSelect)
        {
            isMultipleTemplates = true;
            m_cntxt = cntxt;
            loadLayoutMsg(msgIn, false);
            m_bMultiMode = bForMultiSelect;
            ComboBox templatesCB = new ComboBox();
            templatesCB.Margin = new Thickness(5, 5, 5, 0);
            CPPage.Children.Add(templatesCB);
            templatesCB.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);
            m_foldername = folderName;
            foreach (string name in fileNames)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = name;
                templatesCB.Items.Add(item);
            }
            // m_cntxt and isMultipleTemplates are only meaningful during the loadLayoutMsg call
            // above, so they are reset here and later message pages keep context e_None and
            // disabled buttons.
            m_cntxt = 0;
            isMultipleTemplates = false;
        }
        /// <summary>
        /// Clears the layout's control map and then nulls the caller's field through ref, so a
        /// later InitializeLayout or loadLayoutMultiMode builds a new layout.
        /// </summary>
        void DELETE_PAGE_LAYOUT_OBJECT(ref CPPageLayout objIn)
        {
            if (objIn != null)
                objIn.clearCtrlMap();

            objIn = null;
        }

        /// <summary>
        /// Same as DELETE_PAGE_LAYOUT_OBJECT, except the layout object stays cached.
        /// </summary>
        void CLEAR_PAGE_LAYOUT_CTRL_MAP(ref CPPageLayout objIn)
        {
            if (objIn != null)
                objIn.clearCtrlMap();
        }

        public void cleanupEverything()
        {
            CPPage.Children.Clear();
            TextBoxWithFocus = null;

            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutPart);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutAssy);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutDraw);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutPartMulti);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutAssyMulti);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutWeldment);
            DELETE_PAGE_LAYOUT_OBJECT(ref m_PageLayoutWeldmentMulti);

            garbageCollect();
        }

        /// <summary>
        /// This function just load the associated control layout.
        /// </summary>
        public void loadNewTemplateFile(string filename)
        {
            // An empty name is saved to the document as well, and the page is then reset to the
            // empty layout.
            if (filename.Equals(string.Empty))
            {
                SwSessionInterface.saveTemplateNameInDoc(filename);
                cleanupEverything();
                loadLayoutNull();
            }
            else
            {
                filename = filename.ToLowerInvariant();   // Template file name can come in any case. So to be safe.
                string originalFileName = filename;       // In case we need to write it to the document.

                // The extension picks the context. A file with any other extension changes
                // nothing: nothing is saved, the page is not cleared and no layout is loaded.
                // Multi mode is read from the mode currently in effect.
                if (filename.EndsWith(".prtprp"))
                {
                    cleanupEverything();
                    SwSessionInterface.saveTemplateNameInDoc(originalFileName);
                    if (isMultiMode())
                        loadLayoutMultiMode((int)DocTypes_e.swDocPART, originalFileName);
                    else
                        loadLayoutPart(originalFileName);
                }
                else if (filename.EndsWith(".asmprp"))
                {
                    cleanupEverything();
                    SwSessionInterface.saveTemplateNameInDoc(originalFileName);
                    if (isMultiMode())
                        loadLayoutMultiMode((int)DocTypes_e.swDocASSEMBLY, originalFileName);
                    else
                        loadLayoutAssy(originalFileName);
                }
                else if (filename.EndsWith(".drwprp"))
                {
                    cleanupEverything();
                    SwSessionInterface.saveTemplateNameInDoc(originalFileName);
                    // Note: multi select for draw files is not supported.
                    loadLayoutDrawing(originalFileName);
                }
                else if (filename.EndsWith(".wldprp"))
                {
                    cleanupEverything();
                    SwSessionInterface.saveTemplateNameInDoc(originalFileName);
                    if (isMultiMode())
                        loadLayoutMultiMode((int)DocTypes_e.swDocWELDPART, originalFileName);
                    else
                        loadLayoutWeldment(originalFileName);
                }

            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            ComboBox combo = sender as ComboBox;
            ComboBoxItem comboItem = combo.SelectedItem as ComboBoxItem;

            // Example: folder "C:\t\" and item "a.prtprp" load "C:\t\a.prtprp";
            // loadNewTemplateFile then lowercases it to "c:\t\a.prtprp".
            string selectedTemplateName = comboItem.Content.ToString();
            loadNewTemplateFile(m_foldername + selectedTemplateName);
        }


        /// <summary>
        /// Reuses a cached multi-select layout when its template name, lowercased, equals fileName.
        /// loadNewTemplateFile passes names already lowercased, so the case of the name does not
        /// force a rebuild. Unlike the single-select loaders, this method has no catch around
        /// building the layout and does not update colors or buttons. Any doctype other than part,
        /// assembly or weldment leaves the state unchanged.
        /// </summary>
        public void loadLayoutMultiMode(int doctype, string fileName)
        {
            TextBoxWithFocus = null;

            if (doctype == (int)DocTypes_e.swDocPART)
            {
                m_bMultiMode = true;
                m_PageContext = pageContext_e.e_Part;

                if (m_PageLayoutPartMulti == null ||
                    !m_PageLayoutPartMulti.TemplateFile.ToLowerInvariant().Equals(fileName))
                {
                    m_PageLayoutPartMulti = new CPPageLayout(this, fileName);
                    m_PageLayoutPartMulti.InitializeLayout(fileName);
                }

                m_PageLayoutPartMulti.LoadLayout(CPPage);
            }
            else if (doctype == (int)DocTypes_e.swDocASSEMBLY)
            {
                m_bMultiMode = true;
                m_PageContext = pageContext_e.e_Assy;

                if (m_PageLayoutAssyMulti == null ||
                    !m_PageLayoutAssyMulti.TemplateFile.ToLowerInvariant().Equals(fileName))
                {
                    m_PageLayoutAssyMulti = new CPPageLayout(this, fileName);
                    m_PageLayoutAssyMulti.InitializeLayout(fileName);
                }

                m_PageLayoutAssyMulti.LoadLayout(CPPage);
            }
            else if (doctype == (int)DocTypes_e.swDocWELDPART)
            {
                m_bMultiMode = true;
                m_PageContext = pageContext_e.e_Weld;

                if (m_PageLayoutWeldmentMulti == null ||
                    !m_PageLayoutWeldmentMulti.TemplateFile.ToLowerInvariant().Equals(fileName))
                {
                    m_PageLayoutWeldmentMulti = new CPPageLayout(this, fileName);
                    m_PageLayoutWeldmentMulti.InitializeLayout(fileName);
                }

                m_PageLayoutWeldmentMulti.LoadLayout(CPPage);
            }
        }

        public bool isMultiMode()
        {
            return m_bMultiMode;
        }

        public int getPageContext()
        {
            return (int)m_PageContext;
        }


        public wpfCPReadOnlyListBox DocsListBox
        {
            get { return m_DocsListBox; }
            set { m_DocsListBox = value; }
        }

        /// <summary>
        /// A non-null value asks the session to report dimension selections. Setting null makes no
        /// session call, but onProcessDimSelected then returns false.
        /// </summary>
        public wpfCPTextBoxCtrl TextBoxWithFocus
        {
            get { return m_textBoxWithFocus; }
            set
            {
                m_textBoxWithFocus = value;
                if (m_textBoxWithFocus != null)
                    SwSessionInterface.wantDimSelNotification(true);
            }
        }

        public bool Dirty
        {
            get { return m_bDirty; }
            set
            {
                m_bDirty = value;
            }
        }

        /// <summary>
        /// Links a picked dimension to the focused text box, only in single-select mode. When the
        /// control applies configurations, the name is qualified with the configuration before its
        /// value is resolved. Focus is cleared afterwards, so each focus accepts one pick, and the
        /// page is marked dirty. It returns false, leaving focus as it is, when no text box has
        /// focus or when in multi mode.
        /// </summary>
        public bool onProcessDimSelected(string dimName)
        {
            if (TextBoxWithFocus == null)
                return false;

            if (!isMultiMode()) // No multi-select
            {
                bool applyConfigOn = TextBoxWithFocus.BaseControl.ApplyConfig;
                if (applyConfigOn)
                    dimName = SwSessionInterface.getDimNameWithConfig(dimName);

                string resolvedValue = SwSessionInterface.getResolvedDimValue(dimName, applyConfigOn, string.Empty);

                TextBoxWithFocus.setLinkedDimAndResolvedValue(dimName, resolvedValue, true);

                TextBoxWithFocus = null;
                Dirty = true;
                return true;
            }

            return false;
        }

        public void enableMorePropsButton(bool yesNo)
        {
            MorePropsBtn.IsEnabled = yesNo;
            OptionsBtn.IsEnabled = yesNo;
        }

        public void processChildControlsVisibilty()
        {
            CPPageLayout activepageLayout = getActivePageLayout();
            if (activepageLayout != null)
                activepageLayout.processChildControlsVisibilty();
        }

        /// <summary>
        /// Drawings have no multi-select layout, so m_bMultiMode is ignored for them. Any other
        /// context, including e_None, returns null.
        /// </summary>
        public CPPageLayout getActivePageLayout()
        {
            CPPageLayout curPageLayout = null;

            if (m_PageContext == pageContext_e.e_Part)
            {
                if (m_bMultiMode)
                    curPageLayout = m_PageLayoutPartMulti;
                else
                    curPageLayout = m_PageLayoutPart;
            }
            else if (m_PageContext == pageContext_e.e_Assy)
            {
                if (m_bMultiMode)
                    curPageLayout = m_PageLayoutAssyMulti;
                else
                    curPageLayout = m_PageLayoutAssy;
            }
            else if (m_PageContext == pageContext_e.e_Weld)
            {
                if (m_bMultiMode)
                    curPageLayout = m_PageLayoutWeldmentMulti;
                else
                    curPageLayout = m_PageLayoutWeldment;
            }
            else if (m_PageContext == pageContext_e.e_Drawing)
            {
                curPageLayout = m_PageLayoutDraw;
            }
            return curPageLayout;
        }

        /// <summary>
        /// Returns null when no layout is active. CPChildControl then skips registering itself.
        /// </summary>
        public CPChildControlsList getCurrentChildControlsList()
        {
            CPPageLayout activepageLayout = getActivePageLayout();
            if (activepageLayout != null)
                return activepageLayout.ChildControlList;
            return null;
        }

        public Dictionary<string, object> getPropName2ControlMap()
        {
            CPPageLayout activepageLayout = getActivePageLayout();
            if (activepageLayout != null)
                return activepageLayout.getPropName2ControlMap();
            return null;
        }

        /// <summary>
        /// A null element fails every type test, so it returns false.
        /// </summary>
        public bool isValidChildControl(FrameworkElement fElm)
        {
            if (fElm != null && fElm is wpfCPLabelCtrl
                             || fElm is wpfCPTextBoxCtrl
                             || fElm is wpfCPDateTimeCtrl
                             || fElm is wpfCPComboBox
                             || fElm is wpfCPNumericCtrl
                             || fElm is wpfCPRadioBtnGroup
                             || fElm is wpfCPCheckBoxCtrl
                             || fElm is wpfCPMaterialCombo
                )
                return true;

            return false;
        }

        /// <summary>
        /// The element's own type takes priority: numeric and date controls win over the combo
        /// check. Only a combo in YesNo mode reports YesOrNo, and everything else is Text.
        /// </summary>
        public PropValueTypes_e getValueType(FrameworkElement fElm, CPControl ctrl)
        {
            if (fElm is wpfCPNumericCtrl)
                return PropValueTypes_e.Number;
            else if (fElm is wpfCPDateTimeCtrl)
                return PropValueTypes_e.Date;

            if (ctrl is CPComboBox)
            {
                CPComboBox cCtrl = ((CPComboBox)ctrl);
                if (cCtrl.CBMode == ControlModeComboBox_e.YesNo)
                    return PropValueTypes_e.YesOrNo;
            }

            return PropValueTypes_e.Text;
        }

        public void refreshCultureInfo()
        {
            try
            {
                // The locale name comes back as UTF-16 and is decoded with Encoding.Unicode. The
                // culture built from it becomes the current thread's culture.
                byte[] cultInfo = new byte[85];
                GetUserDefaultLocaleName(cultInfo,85);
                string loc = System.Text.Encoding.Unicode.GetString(cultInfo);              
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(loc);
                System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                t.CurrentCulture.ClearCachedData();
                t.CurrentCulture = ci;
            }
            catch (Exception e)
            {
              // A missing or unknown culture only shows a message box and lets the method go on;
              // any other exception is rethrown.
              if (e is ArgumentNullException ||
                  e is System.Globalization.CultureNotFoundException)
              {
                MessageBox.Show(e.Message);
              }
              else
              {
                throw;
              }
            }

            // Date fields on the active layout are then refreshed so that they display in the
            // current culture's format.
            CPPageLayout activepageLayout = getActivePageLayout();
            if (activepageLayout != null)
                activepageLayout.refreshDateFields();
        }



        public bool showLWSetToResolvedDlg(ref bool msgBoxShown)
        {
            return SwSessionInterface.showLWSetToResolvedDlg(ref msgBoxShown);
        }

        public void setTextBoxWithFocusToNull()
        {
            TextBoxWithFocus = null;
        }

        public bool shouldSaveChanges()
        {
            return SwSessionInterface.shouldSaveChanges();
        }

        /// <summary>
        /// Returns true when the message equals the translated part, assembly or drawing "template
        /// not found" text. loadLayoutMsg keeps the buttons disabled for these messages.
        /// </summary>
        public bool findTemplate(string msgIn)
        {
            bool isFindTempl = false;
            string string_partTemplate = SwSessionInterface.getTranslatedString("cp_part_template_not_found");
            string string_assyTemplate = SwSessionInterface.getTranslatedString("cp_assy_template_not_found");
            string string_drawTemplate = SwSessionInterface.getTranslatedString("cp_draw_template_not_found");
            if (msgIn.Equals(string_partTemplate) || msgIn.Equals(string_assyTemplate) || msgIn.Equals(string_drawTemplate))
            {
                isFindTempl = true;
            }
            return isFindTempl;
        }
    }
}
