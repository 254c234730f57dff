/*
 * Builds one custom-properties page from an XML template and keeps its controls in step with the
 * session's document properties. InitializeLayout reads the template once into a list of group box
 * descriptions, and registers named groups in the sheet's property-name map. LoadLayout turns that
 * list into WPF group boxes on a StackPanel, adding a read-only list of selected items in multi
 * mode. reloadPropsForCtrl pulls each control's value from the session, in single or multi mode.
 * commitToSW gathers the visible controls' values into parallel arrays and writes them back in one
 * session call, guarded by a static flag that every instance shares. Child-control visibility
 * rules are applied by filling a target map with initPropNameAndUICtrlMap and then calling
 * processChildControlsVisibilty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows;
using System.Xml;

namespace customPropsManaged
{
    /// <summary>
    /// Holds the parsed template of one sheet and the maps used by visibility rules; every UI and
    /// session action goes through the owning sheet.
    /// </summary>
    public class CPPageLayout
    {
        /// <summary>
        /// Stays null until InitializeLayout succeeds; LoadLayout and loadFromXmlDoc both do
        /// nothing when it is null, so the page stays empty until a template has been read.
        /// </summary>
        private CPGroupBoxList _groupBoxList;

        /// <summary>
        /// Owning sheet; supplies the page children, the multi-mode state, the session interface
        /// and the value types, so it must be set before any other method is called.
        /// </summary>
        wpfCustomPropsSheet m_parentSheet;
        /// <summary>
        /// Set by addGroupBoxToList from the ApplyTo attribute of a named group box's first child;
        /// each such group box overwrites it, so the last one in the template decides what
        /// CheckIfConfig returns.
        /// </summary>
        bool m_isCofig = false;
        /// <summary>
        /// Created empty and only exposed through ChildControlList; the visibility code in this
        /// class reads the sheet's getCurrentChildControlsList instead.
        /// </summary>
        private CPChildControlsList m_ChildControlList;

        // Map from PropName to UI control object
        // This is for a quick look up of property with name
        private Dictionary<string, Object> m_propName2ControlMap;

        // For child controls set. Need to synchronize with the UI control in cppage
        private Dictionary<string, FrameworkElement> m_propName2UIControlMap;

        /// <summary>
        /// Holds the path given to the constructor or the setter, and is emptied when
        /// InitializeLayout fails to read a template.
        /// </summary>
        private string m_templateFile = "";

        /// <summary>
        /// Only stores the arguments and creates empty collections; nothing is read here.
        /// InitializeLayout takes its own path, which need not match templatePathIn.
        /// </summary>
        public CPPageLayout(wpfCustomPropsSheet pSheetIn,string templatePathIn)
        {
            m_parentSheet = pSheetIn;
            m_templateFile = templatePathIn;
            m_ChildControlList = new CPChildControlsList();
            // This map is returned by getPropName2ControlMap, but the template loader registers
            // named groups in the sheet's map, not in this one.
            m_propName2ControlMap = new Dictionary<string, Object>();
            // Filled by initPropNameAndUICtrlMap with one entry per child-control target name, and
            // emptied by clearCtrlMap.
            m_propName2UIControlMap = new Dictionary<string, FrameworkElement>();

        }
        public bool InitializeLayout(string path)
        {
            // Only the first call that reads the template keeps its groups; later calls keep them,
            // even if a different path is passed. A template that could not be read leaves no
            // groups and no file name, so a later call, or the sheet's next load of that file,
            // reads it again.
            if (_groupBoxList == null)
            {
                // The list has to exist before loadTemplate runs, because loadFromXmlDoc parses
                // into getGroupList() and skips parsing entirely when that returns null.
                _groupBoxList = new CPGroupBoxList();
                if (loadTemplate(path))
                    return true;
                _groupBoxList = null;
                m_templateFile = string.Empty;
                return false;
            }

            return true;
           
        }

        /// <summary>
        /// Empties the visibility target map; initPropNameAndUICtrlMap must run again before
        /// processChildControlsVisibilty can show or hide anything.
        /// </summary>
        public void clearCtrlMap()
        {
            m_propName2UIControlMap.Clear();
        }
        /// <summary>
        /// Parses the file and hands the document to loadFromXmlDoc, which appends groups to the
        /// list already held. Calling this directly a second time therefore adds the second
        /// template's groups after the first one's.
        /// </summary>
        public bool loadTemplate(string path)
        {
            XmlDocument layoutDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that the
            // template refers to.
            layoutDoc.XmlResolver = null;
            try
            {
                layoutDoc.Load(path);
            }
            catch (Exception ex)
            {
                // Any load error, such as a missing file or malformed XML, is shown to the user,
                // and false makes InitializeLayout drop the group list.
                MessageBox.Show(ex.Message);
                return false;
            }

            // Only Load is inside the try, so an exception thrown while reading the parsed
            // document leaves this method.
            return loadFromXmlDoc(ref layoutDoc);
        }

        /// <summary>
        /// Returns null before InitializeLayout or after it failed; callers check for that.
        /// </summary>
        CPGroupBoxList getGroupList()
        {
            return _groupBoxList;
        }
        /// <summary>
        /// Returns this instance's map, which the template loader does not fill.
        /// </summary>
        public Dictionary<string, object> getPropName2ControlMap()
        {
            return m_propName2ControlMap;
        }

        /// <summary>
        /// Returns the list created in the constructor; nothing in this class adds to it.
        /// </summary>
        public CPChildControlsList ChildControlList
        {
            get { return m_ChildControlList; }
        }

        /// <summary>
        /// The setter takes any value without checks, and nothing here reloads when it changes.
        /// </summary>
        public string TemplateFile
        {
            get { return m_templateFile; }
            set { m_templateFile = value; }
        }

        /// <summary>
        /// Walks every CPSheet element and appends one CPGroupBox per recognised child, in document
        /// order; LoadLayout later shows the groups in that same order. The document is passed by
        /// ref but never replaced.
        /// </summary>
        private bool loadFromXmlDoc(ref XmlDocument layoutDoc)
        {
            const string propertyGroupName = "CPSheet";
            CPGroupBoxList gboxList = getGroupList();
            // With no list to fill, the method reports success without reading anything.
            if (gboxList == null)
            {
                return true;
            }
            try
            {
                // Closes the workbooks stored by the combo box class before new groups are built;
                // any exception from that is swallowed so the load goes on.
                CPComboBox.closeAllStoredExcelWorkbook();
            }
            catch(Exception)
            {}

            XmlNode nd = layoutDoc.DocumentElement;
            // Some users have the incorrect/old file extensions, so still check version tag for correctness
            if (nd != null)
            {
                // AppVersion is looked up only as a direct child of the root element; a template
                // without it loads with no version check.
                XmlNode ndVersionNum = nd.SelectSingleNode("AppVersion");
                if (ndVersionNum != null)
                {
                    // Non-numeric or empty text makes Convert.ToInt32 throw, and that exception
                    // leaves loadTemplate, since only the Load call there is guarded.
                    int fileMajorVersion = Convert.ToInt32(ndVersionNum.InnerText);
                    if (fileMajorVersion > 0)
                    {
                        // Highest major version read without a warning: a file marked 34 shows the
                        // notice, 33 or lower does not, and zero or negative values skip the
                        // check. Loading continues after the notice either way.
                        int runningMajorVersion = 33;
                        if (fileMajorVersion > runningMajorVersion)
                        {
                            System.Windows.MessageBox.Show("The template file being opened is created in a newer version of Propety Tab Builder. All the new features may not be supported.", "SOLIDWORKS");
                        }
                    }

                }
            }

            // GetElementsByTagName matches CPSheet elements at any depth, the root included, so
            // groups from several CPSheet elements go into one list.
            XmlNodeList propertyGroups = layoutDoc.GetElementsByTagName(propertyGroupName);

            // Named groups are registered in the sheet's map, so the sheet can find a group by
            // property name.
            Dictionary<string, Object> propName2ControlMap = m_parentSheet.getPropName2ControlMap();
            foreach (XmlNode propGroup in propertyGroups)
            {
                // Only MessageBox, GroupBox and ListGroup children are read; any other child
                // element, text or comment node is ignored.
                foreach (XmlNode child in propGroup.ChildNodes)
                {
                    if (child.Name == "MessageBox") // Message Box Group Box
                    {
                        addMessageBoxToList(gboxList, child);
                    }
                    else if (child.Name == "GroupBox") // Normal Group Box
                    {
                        addGroupBoxToList(gboxList, child, propName2ControlMap);
                    }
                    else if (child.Name == "ListGroup") // List Group Box
                    {
                        addListGroupToList(gboxList, child, propName2ControlMap);
                    }

                }
            }

            return true;
        }
        private void addMessageBoxToList(CPGroupBoxList gblist, XmlNode node)
        {
            // Message boxes get no property name and are never registered; LoadLayout uses them to
            // decide where the list of selected items goes.
            CPGroupBox gpBox = new CPGroupBox(node,false);
            gblist.Add(gpBox);
        }

        private void addGroupBoxToList(CPGroupBoxList gblist, XmlNode node, Dictionary<string, Object> propName2ControlMap)
        {
            // The group is added to the list before its attributes are read, so a group box
            // without PropName is still shown but cannot be found by name.
            CPGroupBox gpBox = new CPGroupBox(node, false);
            gblist.Add(gpBox);
            XmlAttributeCollection attrColl = node.Attributes;
            if (attrColl != null)
            {
                string propName = "";
                if (attrColl["PropName"] != null)
                {
                    propName = attrColl["PropName"].Value;
                }
                // A missing or empty PropName skips both the registration and the ApplyTo check,
                // leaving m_isCofig as it was.
                if (!propName.Equals(string.Empty))
                {
                    gpBox.PropName = propName;
                    if (propName2ControlMap != null)
                    {
                        // The indexer overwrites, so when two groups share a PropName, the later
                        // one in the template is the one found by name.
                        propName2ControlMap[propName] = gpBox;
                    }
                    // Get the apply to property
                    if (node.HasChildNodes)
                    {
                        XmlNode ndFirstChild = node.FirstChild;
                        // Expects the first child node to be an element carrying ApplyTo; a
                        // leading text or comment node, or a missing attribute, makes this line
                        // throw a NullReferenceException.
                        string strApplyTo = ndFirstChild.Attributes["ApplyTo"].Value;
                        // Only the exact strings Config and Global change the flag; any other
                        // value keeps the one set by an earlier group box.
                        if (strApplyTo.Equals("Config"))
                        {
                            m_isCofig = true;
                        }
                        else if (strApplyTo.Equals("Global"))
                        {
                            m_isCofig = false;
                        }
                    }
                }
            }
        }

        private void addListGroupToList(CPGroupBoxList gblist, XmlNode node, Dictionary<string, Object> propName2ControlMap)
        {
            // Same as a normal group box, except that the CPGroupBox is built as a list group, and
            // ApplyTo is not read, so list groups never change m_isCofig.
            CPGroupBox gpBox = new CPGroupBox(node, true);
            gblist.Add(gpBox);
            XmlAttributeCollection attrColl = node.Attributes;
            if (attrColl != null)
            {
                string propName = "";
                if (attrColl["PropName"] != null)
                {
                    propName = attrColl["PropName"].Value;
                }
                if (!propName.Equals(string.Empty))
                {
                    gpBox.PropName = propName;
                    if (propName2ControlMap != null)
                    {
                        propName2ControlMap[propName] = gpBox;
                    }
                }
            }
        }

        private void addDocsListBox(StackPanel propPageIn)
        {
            // Built with no CPGroupBox description, so this group box holds only the list of
            // selected items and has no property behind it.
            wpfCPGroupBox sheetGpBox = new wpfCPGroupBox(m_parentSheet, null);
            propPageIn.Children.Add(sheetGpBox);

            string labelStr = m_parentSheet.SwSessionInterface.getTranslatedString("cp_Selected_Items");
            // An empty translation falls back to the fixed English label.
            if (labelStr.Equals(string.Empty))
            {
                labelStr = "Selected Items";
            }

            sheetGpBox.setLabel(labelStr);

            wpfCPReadOnlyListBox docsCtrlSheet = new wpfCPReadOnlyListBox();
            docsCtrlSheet.Margin = new Thickness(2, 2, 2, 2);

            sheetGpBox.GBPanel.Children.Add(docsCtrlSheet);
            // The sheet keeps only the list box created last; LoadLayout creates at most one per
            // call.
            m_parentSheet.DocsListBox = docsCtrlSheet;
        }

        /// <summary>
        /// Rebuilds the page from the group list; the sheet's children are cleared first, so
        /// calling it again does not stack duplicate groups.
        /// </summary>
        public void LoadLayout(StackPanel propPageIn)
        {
                
            // Clearing happens before the null check, so without a template the page is left empty
            // and the more-properties button is not enabled.
            m_parentSheet.clearAllChildren();

            CPGroupBoxList gboxList = getGroupList();
            if (gboxList == null)
            {
                return;
            }

            // Index of the last template group; the list box of selected items is not counted, so
            // the closing line always goes under a template group.
            int lastElmIdx = gboxList.Count - 1;

            if (m_parentSheet.isMultiMode())
            {
                bool isSheetMsgBox = false;
                // Places the list of selected items: with groups [A, B] it comes first, giving
                // list, A, B; with [MessageBox, A] it follows the message box, giving MessageBox,
                // list, A. With no groups, nothing is added.
                if (gboxList.Count >= 1)
                {
                    CPGroupBox gpBox = gboxList[0];
                    if (!gpBox.isMessageBox())
                    {
                        addDocsListBox(propPageIn);
                        isSheetMsgBox = true;   // block to add Docs Listbox twice
                    }
                }
                // Now add the groupBoxes
                int i = 0;

                foreach (CPGroupBox gpBox in gboxList)
                {
                    wpfCPGroupBox newGpBox;

                    newGpBox = new wpfCPGroupBox(m_parentSheet, gpBox);
                    // Multi mode sets the expander state directly, while single mode goes through
                    // expand() and collapse().
                    newGpBox.GBHeader.IsExpanded = gpBox.Expanded; 
                    propPageIn.Children.Add(newGpBox);

                    // The first message box is followed by the documents list; the flag then keeps
                    // later message boxes from adding another.
                    if (!isSheetMsgBox)
                    {
                        if (gpBox.isMessageBox())
                        {
                            addDocsListBox(propPageIn);
                            isSheetMsgBox = true;
                        }
                    }

                    // Example: with three groups lastElmIdx is 2, so only the third group box gets
                    // the flag.
                    if (lastElmIdx == i)
                    {
                        newGpBox.LastGroupBoxOnPage = true;   // just for the line under this element
                    }
                    ++i;
                }
            }

            else      // normal single property mode
            {
                // Now add the groupBoxes
                int i = 0;

                foreach (CPGroupBox gpBox in gboxList)
                {
                    wpfCPGroupBox newGpBox = new wpfCPGroupBox(m_parentSheet, gpBox);
                    propPageIn.Children.Add(newGpBox);
                    // Applies the template's Expanded flag through the group box's own methods.
                    if (gpBox.Expanded)
                    {
                        newGpBox.expand();
                    }
                    else
                    {
                        newGpBox.collapse();
                    }
                    if (lastElmIdx == i)
                    {
                        newGpBox.LastGroupBoxOnPage = true;   // just for the line under this element
                    }
                    ++i;
                }
            }
            // Enable more props button
            m_parentSheet.enableMorePropsButton(true);
         }

        /// <summary>
        /// Only a text box control can be linked; null or any other control type gives false.
        /// </summary>
        public bool isLinkedToModelParam(FrameworkElement fElm)
        {
            if (fElm != null)
            {
                if (fElm is wpfCPTextBoxCtrl)
                {
                    wpfCPTextBoxCtrl txtBoxCtrl = fElm as wpfCPTextBoxCtrl;
                    return txtBoxCtrl.isLinked();
                }
            }
            return false;
        }
        
        /// <summary>
        /// Static, so a commit on any instance makes reloadSWProps on every instance return at
        /// once. It also keeps a nested commitToSW from starting while one is running.
        /// </summary>
        private static bool s_committingProps = false;
        /// <summary>
        /// Reloads labels, material combos and text boxes on every group box of the page. Because
        /// it passes false, it changes nothing in multi mode.
        /// </summary>
        public void reloadSWProps()
        {
            if (s_committingProps)
            {
                return;
            }
            foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
            {
                if (componentToUpdate is wpfCPGroupBox)
                {
                    foreach (FrameworkElement childComponentToUpdate in ((wpfCPGroupBox)componentToUpdate).GBPanel.Children)
                    {
                        // Other control types, such as check boxes or numeric fields, are not
                        // refreshed by this method.
                        if (childComponentToUpdate != null && (childComponentToUpdate is wpfCPLabelCtrl || childComponentToUpdate is wpfCPMaterialCombo || childComponentToUpdate is wpfCPTextBoxCtrl))
                        {
                            wpfCPBaseCtrl gbItem = (wpfCPBaseCtrl)childComponentToUpdate;
                            // With bProcessMultiMode false, reloadPropsForCtrl returns at once in
                            // multi mode.
                            this.reloadPropsForCtrl(gbItem, false);
                        }
                    }
                }
            }
        }
        

        // This will reload the updated property values from SW to UI
        // bProcessMultiMode tells if need to handle the Multimode , e.g. the componets may not need to refresh in Multimode but need to refresh in OnIdle
        public void reloadPropsForCtrl(wpfCPBaseCtrl gbItem, bool bProcessMultiMode)
        { 
            // A null control is ignored, so callers may pass the result of a failed cast.
            if (gbItem == null)
            {
                return;
            }
            CPControl ctrl = gbItem.BaseControl;

            // In multi mode, values are fetched only when the caller asks for it, as
            // checkIfLWAndReloadProps does.
            if (!bProcessMultiMode && m_parentSheet.isMultiMode())
            {
                return;
            }
            if (ctrl is CPTextBox)
            {
                CPTextBox myTb = (CPTextBox)ctrl;
                // A text box bound to a document property is shown through a label control or a
                // material combo, not a text box, so the casts below depend on the mode.
                if (myTb.TBMode == CPTextBox.ControlModeTextBox_e.SWProperty)
                {
                    if (m_parentSheet.isMultiMode())
                    {
                        if (!bProcessMultiMode)
                        {
                            return;
                        }
                        List<string> propList = new List<string>(); // Returned result
                        List<string> unResolvedInProp = new List<string>(); // Returned list
                        bool resolvedInitially = false;
                        // Fills propList with the values of the selected documents and
                        // unResolvedInProp with their raw forms; resolvedInitially tells whether
                        // all documents agree.
                        m_parentSheet.SwSessionInterface.getSWLinkedProperties(myTb.PropName, myTb.LinkedTo, ctrl.ApplyConfig,
                            propList, unResolvedInProp, ref resolvedInitially);
                        // always use the raw property list.
                        if (propList.Count != 0)
                        {
                            // When the documents agree, the first entries stand for all of them;
                            // unResolvedInProp must then hold at least one entry, or the index
                            // throws.
                            if (resolvedInitially)      
                            {
                                // Since the properties are resolved
                                // should enable it again for the property editing
                                if (myTb.LinkedTo.Equals("SW-Material"))
                                {
                                    // The control type depends on LinkedTo: SW-Material needs a
                                    // wpfCPMaterialCombo, anything else a wpfCPLabelCtrl, and the
                                    // cast throws if the page holds another type.
                                    wpfCPMaterialCombo mCombo = (wpfCPMaterialCombo)gbItem;
                                    mCombo.setLabelAndValue(ctrl.Label, propList[0]);
                                    mCombo.UnresolvedPropValue = unResolvedInProp[0];
                                }
                                else
                                {
                                    wpfCPLabelCtrl lbCtrl = (wpfCPLabelCtrl)gbItem;
                                    lbCtrl.setLabelAndValue(ctrl.Label, propList[0]);
                                    lbCtrl.UnresolvedPropValue = unResolvedInProp[0];
                                }
                            }
                            else
                            {
                                // Differing values: the full lists are kept on the control, and
                                // "***" is shown in place of a single value. An empty propList
                                // leaves the control as it was.
                                if (myTb.LinkedTo.Equals("SW-Material"))
                                {
                                    wpfCPMaterialCombo mCombo = (wpfCPMaterialCombo)gbItem;
                                    mCombo.PropList = propList;
                                    mCombo.UnresolvedPropList = unResolvedInProp;
                                    mCombo.setLabelAndValue(ctrl.Label, "***");
                                }
                                else
                                {
                                    wpfCPLabelCtrl lbCtrl = (wpfCPLabelCtrl)gbItem;
                                    lbCtrl.PropList = propList;
                                    lbCtrl.UnresolvedPropList = unResolvedInProp;
                                    lbCtrl.setLabelAndValue(ctrl.Label, "***");
                                }
                            }
                        }
                    }
                    else
                    {
                        string propUnresolvedStr = "";
                        // Single mode reads one value plus its raw form into propUnresolvedStr;
                        // the raw form is what commitToSW writes back.
                        string propStr = m_parentSheet.SwSessionInterface.getSWLinkedPropertyVal(ctrl.PropName, 
                            ctrl.LinkedTo, ctrl.ApplyConfig, ref propUnresolvedStr);

                        string newLabel = ctrl.Label;
                        // Keeps the label up to and including the first colon. Example: "Mass:g"
                        // becomes "Mass:", and then "Mass: kg" when strMassUnit is "kg". Without a
                        // colon, IndexOf gives -1 and the prefix is empty.
                        newLabel = newLabel.Substring(0, newLabel.IndexOf(":") + 1);
                        // The unit suffix is written into ctrl.Label itself; repeated reloads stay
                        // stable because the text is cut at the colon each time. For other
                        // LinkedTo values the label is left unchanged.
                        if (myTb.LinkedTo.Equals("SW-SurfaceArea"))
                        {
                            ctrl.Label = newLabel + " " + m_parentSheet.strSurfaceAreaUnit;                            
                        }
                        else if (myTb.LinkedTo.Equals("SW-Mass"))
                        {
                            ctrl.Label = newLabel + " " + m_parentSheet.strMassUnit;                           
                        }
                        else if (myTb.LinkedTo.Equals("SW-Volume"))
                        {
                            ctrl.Label = newLabel + " " + m_parentSheet.strVolumeUnit;                            
                        }
                        else if (myTb.LinkedTo.Equals("SW-Density"))
                        {
                            ctrl.Label = newLabel + " " + m_parentSheet.strDensityUnit;
                        }
                        // The same LinkedTo test as in multi mode picks the control type; the raw
                        // form is stored so a later commit can write it back.
                        if (myTb.LinkedTo.Equals("SW-Material"))
                        {
                            wpfCPMaterialCombo mCombo = (wpfCPMaterialCombo)gbItem;
                            mCombo.setLabelAndValue(ctrl.Label, propStr);
                            mCombo.UnresolvedPropValue = propUnresolvedStr;
                        }
                        else
                        {
                            wpfCPLabelCtrl lbCtrl = (wpfCPLabelCtrl)gbItem;
                            lbCtrl.setLabelAndValue(ctrl.Label, propStr);
                            lbCtrl.UnresolvedPropValue = propUnresolvedStr;
                        }
                    }
                }
                else
                {
                    // Covers every text box mode other than SWProperty; the control is always a
                    // wpfCPTextBoxCtrl here.
                    if (m_parentSheet.isMultiMode())
                    {
                        if (!bProcessMultiMode)
                        {
                            return;
                        }

                        List<string> propList = new List<string>(); // Returned result
                        bool resolvedInitially = false;
                        // Values come back only in propList; there is no raw form in this mode, so
                        // nothing unresolved is stored.
                        m_parentSheet.SwSessionInterface.getSWProperties(myTb.PropName, myTb.ApplyConfig,
                                                                         30,
                                                                         propList, ref resolvedInitially);

                        if (propList.Count != 0)
                        {
                            if (resolvedInitially)   // completed resolved
                            {
                                wpfCPTextBoxCtrl txBoxCtrl = (wpfCPTextBoxCtrl)gbItem;
                                txBoxCtrl.setLabel(ctrl.Label);
                                txBoxCtrl.setValue(propList[0]);
                            }
                            else
                            {
                                wpfCPTextBoxCtrl txBoxCtrl = (wpfCPTextBoxCtrl)gbItem;
                                txBoxCtrl.setLabel(ctrl.Label);
                                txBoxCtrl.PropList = propList;
                                txBoxCtrl.setValue("***");
                            }
                        }
                    }
                    else
                    {
                        // Single mode reads the raw value into propVal and the evaluated one into
                        // sResolvedVal; comparing the two below tells whether the value is an
                        // expression.
                        wpfCPTextBoxCtrl txBoxCtrl = (wpfCPTextBoxCtrl)gbItem;
                        string propVal = string.Empty;

                        // The sheet derives the value type from the UI control and its
                        // description; that type is passed through to the session unchanged.
                        PropValueTypes_e valType = m_parentSheet.getValueType(txBoxCtrl, ctrl);
                        string sResolvedVal = string.Empty;
                    
                        bool bRet=false;
                        // Configuration-specific properties always use the single-value read.
                        if(ctrl.ApplyConfig)
                        {
                            bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType, ref propVal, ref sResolvedVal);
                        }
                        else
                        {
                            // When the session's compatibility check returns true, document-level
                            // properties go through getSWProperties, and only propVal is filled:
                            // the first entry when all agree, "***" when they differ, or nothing
                            // for an empty list. bRet stays false on this path.
                            bool bResolveForDocOnly = m_parentSheet.SwSessionInterface.is3DExperienceCompatible();
                            if(bResolveForDocOnly)
                            {
                                List<string> retList = new List<string>();
                                bool bRetValue = false;
                                m_parentSheet.SwSessionInterface.getSWProperties(ctrl.PropName,ctrl.ApplyConfig,64,retList,ref bRetValue);
                                if(retList.Count!=0)
                                {
                                    if(bRetValue)
                                    {
                                        propVal=retList[0];
                                    }
                                    else
                                    {
                                        propVal="***";
                                    }
                                }

                            }
                            else
                            {
                                bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType, ref propVal, ref sResolvedVal);
                            }
                        }
                        // An empty raw value leaves nothing to link. When the read failed, the
                        // template default ctrl.PropVal is shown.
                        if (propVal.Equals(string.Empty))
                        {
                            txBoxCtrl.unLinkControl();
                            if (bRet)   // None of configurations contains the property
                            {
                                txBoxCtrl.setValue(string.Empty);
                            }
                            else
                            {
                                txBoxCtrl.setValue(ctrl.PropVal);

                            }
                            
                        }
                        else
                        {
                            // A raw value that differs from its evaluated one is an expression or
                            // link; the control shows both and stays linked. Example: raw "$PRP:x"
                            // with evaluated "5" keeps the link.
                            if (!propVal.Equals(sResolvedVal))
                            {
                                txBoxCtrl.setLinkedDimAndResolvedValue(propVal, sResolvedVal, false);

                                // Values that refer to other properties through these markers are
                                // shown read-only; setReadOnly takes the flag as the string
                                // "True".
                                if (propVal.Contains("$PLMPRP") || propVal.Contains("$PRP"))
                                {
                                    txBoxCtrl.setReadOnly("True");
                                }
                            }
                            else
                            {
                                // Raw and evaluated values are equal, so the field holds a plain
                                // value and any earlier link is dropped.
                                txBoxCtrl.unLinkControl();
                                txBoxCtrl.setValue(sResolvedVal);
                            }
                        }
                    }
                }
            }
            else if (ctrl is CPComboBox)
            {
                CPComboBox myCb = (CPComboBox)ctrl;
                // Date fields use a date picker control; the label is set before the mode check,
                // so it is refreshed even when multi mode returns early.
                if (myCb.CBMode == ControlModeComboBox_e.DateAsCalendar)
                {
                    wpfCPDateTimeCtrl dtCtrl = (wpfCPDateTimeCtrl)gbItem;
                    dtCtrl.setLabel(ctrl.Label);
               
                    if (m_parentSheet.isMultiMode())
                    {
                        if (!bProcessMultiMode)
                        {
                            return;
                        }

                        List<string> propList = new List<string>(); // Returned result
                        bool resolvedInitially = false;
                        m_parentSheet.SwSessionInterface.getSWProperties(myCb.PropName, myCb.ApplyConfig,
                            64, propList, ref resolvedInitially);   
                        // *Note* here we only resolve the document for *THIS* date property
                        // This creates inconsistency between the createDateTime values of selected files
                        // However, it makes sense because: 
                        // 1. A file's createDateTime is changeable after it has been saved
                        // 2. It is quite difficult to distinguish an unsaved file w/ a saved file because File->Save is meaningless to unsaved file
                        //      - If user set a certain property for unsaved and saved file, we store each in different files                  
                        if (propList.Count != 0)
                        {
                            // All documents agree: the proxy is hidden and the picker shows the
                            // value. Otherwise the values are kept and stars are shown; an empty
                            // list changes nothing.
                            if (resolvedInitially)   // completed resolved
                            {
                                dtCtrl.hideProxy();
                                dtCtrl.setValue(propList[0]);
                            }
                            else
                            {
                                dtCtrl.PropList = propList;
                                dtCtrl.showStars();
                            }
                        }
                    }
                    else
                    {
                        // Single mode never needs the proxy. On a failed read, the template
                        // default is shown.
                        dtCtrl.hideProxy();
                   
                        string propVal = string.Empty;
                        PropValueTypes_e valType = m_parentSheet.getValueType(dtCtrl, ctrl);
                        string resolvedValtmp = string.Empty;
                        bool bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType, ref propVal, ref resolvedValtmp);
                        if (bRet)
                        {
                            dtCtrl.setValue(resolvedValtmp);
                        }
                        else
                        {
                            dtCtrl.setValue(ctrl.PropVal);
                        }
                    }
                    
                } 
                else
                {
                    // Every other combo mode uses a wpfCPComboBox, and the cast throws for any
                    // other control.
                    wpfCPComboBox comboCtrl = (wpfCPComboBox)gbItem;
                    if (m_parentSheet.isMultiMode())
                    {
                        if (!bProcessMultiMode)
                        {
                            return;
                        }

                        List<string> propList = new List<string>(); // Returned result
                        bool resolvedInitially = false;
                        // Unlike the numeric and check box branches, multi mode here asks the
                        // sheet for the value type instead of passing a fixed one.
                        PropValueTypes_e valType = m_parentSheet.getValueType(comboCtrl, ctrl);
                        m_parentSheet.SwSessionInterface.getSWProperties(myCb.PropName, myCb.ApplyConfig,
                            (int)valType, propList, ref resolvedInitially);

                        if (propList.Count != 0)
                        {
                            if (resolvedInitially)   // completed resolved
                            {
                                comboCtrl.setValueToStr(propList[0]);
                            }
                            else
                            {
                                comboCtrl.PropList = propList;
                                comboCtrl.showStars();
                            }
                        }
                    }
                    else
                    {
                        string propVal = string.Empty;
                        PropValueTypes_e valType = m_parentSheet.getValueType(comboCtrl, ctrl);
                        string resolvedVal = string.Empty;
                        bool bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType, ref propVal, ref resolvedVal);

                        // A successful read selects the entry matching the evaluated text; the
                        // fallbacks below apply only when the read fails.
                        if (bRet)
                        {
                            comboCtrl.setValueToStr(resolvedVal);
                        }
                        else
                        {
                            if (myCb.CBMode == ControlModeComboBox_e.YesNo)
                            {
                                comboCtrl.setValueToStr(ctrl.PropVal);
                            }
                            else
                            {
                                int indexValue;
                                // For list combos the default is an index: "2" selects index 2,
                                // while a non-numeric default leaves the selection unchanged.
                                if (Int32.TryParse(ctrl.PropVal, out indexValue))
                                {
                                    comboCtrl.SetSelectedIndex(indexValue);
                                }
                            }
                        }
                    }
                }
            }
            else if (ctrl is CPNumericCtrl)
            {
                // Numeric fields use a wpfCPNumericCtrl and refresh their label before the mode
                // check.
                wpfCPNumericCtrl numCtrl = (wpfCPNumericCtrl)gbItem;
                numCtrl.setLabel(ctrl.Label);
                if (m_parentSheet.isMultiMode())
                {
                    if (!bProcessMultiMode)
                    {
                        return;
                    }

                    List<string> propList = new List<string>(); // Returned result
                    bool resolvedInitially = false;
                    m_parentSheet.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                                                     3,
                                                                     propList, ref resolvedInitially);
                    if (propList.Count != 0)
                    {
                        if (resolvedInitially)   // completed resolved
                        {
                            numCtrl.hideProxy();
                            numCtrl.setFromStringValue(propList[0]);
                        }
                        else
                        {
                            // Differing values: the proxy is shown, the values are kept, and stars
                            // are displayed in place of a number.
                            numCtrl.showProxy();
                            numCtrl.PropList = propList;
                            numCtrl.showStars();

                        }
                    }
                }
                else
                {
                    numCtrl.hideProxy(); //*Note* for single select files, don't need to show proxy
                    string propVal = string.Empty;
                    PropValueTypes_e valType = m_parentSheet.getValueType(numCtrl, ctrl);
                    string resolvedVal = string.Empty;
                    // On a failed read the template default is parsed instead, so the field always
                    // gets a value in single mode.
                    bool bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType , ref propVal, ref resolvedVal);
                    if (bRet)
                    {
                        numCtrl.setFromStringValue(resolvedVal);
                    }
                    else
                    {
                        numCtrl.setFromStringValue(ctrl.PropVal);
                    }
                }
            }
            else if (ctrl is CPRadioBtnGroup)
            {
                // The as-cast cannot give null after the is-check, so the caption is always taken
                // from the template.
                wpfCPRadioBtnGroup radioCtrl = (wpfCPRadioBtnGroup)gbItem;
                CPRadioBtnGroup myCont = ctrl as CPRadioBtnGroup;
                if (myCont != null)
                {
                    radioCtrl.setCaption(myCont.RadioGroupCaption);
                }
                if (m_parentSheet.isMultiMode())
                {
                    if (!bProcessMultiMode)
                    {
                        return;
                    }

                    List<string> propList = new List<string>(); // Returned result
                    bool resolvedInitially = false;
                    m_parentSheet.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                                                     30,
                                                                     propList, ref resolvedInitially);
                    if (propList.Count != 0)
                    {
                        if (resolvedInitially)   // completed resolved
                        {
                            radioCtrl.setActiveButton(propList[0]);
                        }
                        else
                        {
                            radioCtrl.PropList = propList;
                            radioCtrl.setActiveButton("***");

                        }
                    }
                }
                else
                {
                    string propVal = string.Empty;
                    PropValueTypes_e valType = m_parentSheet.getValueType(radioCtrl, ctrl);
                    string resolvedVal = string.Empty;
                    bool bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType, ref propVal, ref resolvedVal);
                    if (bRet)
                    {
                        // A failed read leaves the buttons as they were; unlike the other types,
                        // radio groups have no template default here.
                        radioCtrl.setActiveButton(resolvedVal);
                    }
                }

            }
            else if (ctrl is CPCheckBox)
            {
                // Check boxes refresh their label before the mode check; differing values are
                // passed to setCheckState as "***".
                wpfCPCheckBoxCtrl checkBoxCtrl = (wpfCPCheckBoxCtrl)gbItem;

                checkBoxCtrl.setLabel(ctrl.Label);

                if (m_parentSheet.isMultiMode())
                {
                    if (!bProcessMultiMode)
                    {
                        return;
                    }

                    List<string> propList = new List<string>(); // Returned result
                    bool resolvedInitially = false;
                    m_parentSheet.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                        30,
                        propList, ref resolvedInitially);

                    if (propList.Count != 0)
                    {
                        if (resolvedInitially)   // completed resolved
                        {
                            checkBoxCtrl.setCheckState(propList[0]);
                        }
                        else
                        {
                            checkBoxCtrl.PropList = propList;
                            checkBoxCtrl.setCheckState("***");

                        }
                    }
                }
                else
                {
                    string propVal = string.Empty;
                    PropValueTypes_e valType = m_parentSheet.getValueType(checkBoxCtrl, ctrl);
                    string resolvedVal = string.Empty;
                    bool bRet = m_parentSheet.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, (int)valType, ref propVal, ref resolvedVal);
                    if (bRet)
                    {
                        checkBoxCtrl.setCheckState(resolvedVal);
                    }
                    else
                    {
                        // Fallback when the read fails: only the template default "1" checks the
                        // box; any other value, empty included, clears it.
                        if (ctrl.PropVal.Equals("1"))
                        {
                            checkBoxCtrl.setCheck(true);
                        }
                        else
                        {
                            checkBoxCtrl.setCheck(false);
                        }

                    }
                }         
            }
        }

        /// <summary>
        /// Writes the visible controls' values to the session in one call. bForce commits even when
        /// nothing is marked dirty, and bAskForSave lets the user cancel first.
        /// </summary>
        public void commitToSW(bool bForce, bool bAskForSave)
        {
			// A call made while a commit is running returns without doing anything.
			if (!s_committingProps)
			{
				s_committingProps = true;

				// Every early return clears the flag again, so later commits and reloads can run.
				if (!bForce && !m_parentSheet.Dirty)
				{
					s_committingProps = false;
					return;
				}

				// Dirty is cleared before the question, so a declined save also drops the pending
				// edits from the dirty state.
				m_parentSheet.Dirty = false;

				// On refusal the session refreshes the page instead of writing.
				if (bAskForSave && !m_parentSheet.shouldSaveChanges())
				{
					s_committingProps = false;
					m_parentSheet.SwSessionInterface.refreshPage();
					return;
				}

				// Need to check if any blank LW required
				bool blankChecked = false;
				// The same call as in checkIfLWAndReloadProps: the ref flag tells whether the
				// dialog appeared, the result whether documents were resolved.
				bool blankRequired = m_parentSheet.showLWSetToResolvedDlg(ref blankChecked);

				// The commit stops only when the dialog appeared and nothing was resolved; when no
				// dialog appeared, it goes on with whatever blankRequired returned.
				if (blankChecked && !blankRequired)
				{
					s_committingProps = false;
					return;
				}

				// Four lists stay index-aligned: every property adds one entry to each list in the
				// same step, and the arrays below depend on that order.
				StringCollection propNamesList = new StringCollection();
				StringCollection propValsList = new StringCollection();
				// collections of ApplyConfig and PropValueTypes_e matching with propNamesList and propValsList 
				ArrayList applyConfigList = new ArrayList();
				ArrayList applyTypeList = new ArrayList();
				// Populate list with properties to update
				foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
				{
					if (componentToUpdate is wpfCPGroupBox)
					{
						// Controls inside a collapsed group box are not written.
						if (componentToUpdate.Visibility != Visibility.Collapsed)
						{
							foreach (FrameworkElement childComponentToUpdate in ((wpfCPGroupBox)componentToUpdate).GBPanel.Children)
							{
								if (m_parentSheet.isValidChildControl(childComponentToUpdate))
								{
									wpfCPBaseCtrl gbItem = (wpfCPBaseCtrl)childComponentToUpdate;
									// now commit the valid childControl
									string propName = gbItem.BaseControl.PropName;
									string propVal = gbItem.GetPropValue();
									if (m_parentSheet.isMultiMode()) // multi-mode
									{
										// In multi mode "***" means the documents hold different
										// values, so the property is skipped and each document
										// keeps its own value.
										if (propVal.Equals("***"))
										{
											continue;
										}
									}

									// for linked to diemnsion proxy control
									if (childComponentToUpdate.Visibility != Visibility.Collapsed)
									{
										// Controls collapsed by visibility rules are not written.
										CPControl ctrl = gbItem.BaseControl;
										if (ctrl is CPTextBox)
										{
											CPTextBox myTb = (CPTextBox)ctrl;
											if (myTb.TBMode == CPTextBox.ControlModeTextBox_e.SWProperty)
											{
												// In multi mode, linked properties are not written
												// at all.
												if (m_parentSheet.isMultiMode())
												{
													continue;           // No-OP
												}
												else
												{
													string unResolvedVal = "";
                                                    if (childComponentToUpdate is wpfCPMaterialCombo)
													{
														unResolvedVal = ((wpfCPMaterialCombo)childComponentToUpdate).UnresolvedPropValue;
													}
													else if (childComponentToUpdate is wpfCPLabelCtrl)
													{
														unResolvedVal = ((wpfCPLabelCtrl)childComponentToUpdate).UnresolvedPropValue;
													}
													else
													{
														// A linked text box shown through any other control
														// type is left out of the commit.
														continue; // no code
													}

													// With lightweight documents resolved and no raw
													// form stored, the raw form is read again; when one
													// exists it replaces the displayed value, otherwise
													// the displayed value is written.
													if (blankRequired && String.IsNullOrEmpty(unResolvedVal))
													{
														string unResolvedPropVal = "";
														string propValTmp = m_parentSheet.SwSessionInterface.getSWLinkedPropertyVal(propName,
                                                            gbItem.BaseControl.LinkedTo, gbItem.BaseControl.ApplyConfig, ref unResolvedPropVal);
														unResolvedVal = unResolvedPropVal;

														if (!string.IsNullOrEmpty(unResolvedVal)) // value is unresolved
														{
															propVal = unResolvedVal;
														}
													}
													else
													{
														// Otherwise the stored raw form is written instead
														// of the displayed evaluated value, so a link or
														// expression survives the commit.
														propVal = unResolvedVal;
													}
												}
											}
										}

										propNamesList.Add(propName);
										propValsList.Add(propVal);
										applyConfigList.Add(gbItem.BaseControl.ApplyConfig); 
										PropValueTypes_e propValueType = m_parentSheet.getValueType(childComponentToUpdate, ctrl);
										applyTypeList.Add(propValueType);
									}
								}
							}
						}
					}
				}

				// With nothing collected, no session call is made.
				int itemCnt = propNamesList.Count;
				if (itemCnt > 0)
				{
					// convert the string collection to array
					string[] propsArray = new string[itemCnt];
					string[] valArray = new string[itemCnt];
					bool[] ApplyConfigArray = new bool[itemCnt];
					int[] typeArray = new int[itemCnt];

					for (int i = 0; i < itemCnt; ++i)
					{
						propsArray[i] = propNamesList[i];
						valArray[i] = propValsList[i];
						ApplyConfigArray[i] = (bool)applyConfigList[i];
						typeArray[i] = (int)applyTypeList[i];
					}

					// Multi mode writes each property to every selected document through a
					// separate session call.
					if (m_parentSheet.isMultiMode())
					{
						m_parentSheet.SwSessionInterface.setSWPropertiesMultiMode(propsArray, valArray, typeArray, ApplyConfigArray);
					}
					else // single mode
					{
						m_parentSheet.SwSessionInterface.setSWProperties(propsArray, valArray, typeArray, ApplyConfigArray);
					}
				}
				// Cleared only after the session call, so reloads triggered during the write are
				// skipped.
				s_committingProps = false;
			}
        }

        // This not only init the default control visibility in child controls list, 
        // but also initialize Ctrl2PropName map
        public void processChildControlsVisibilty()
        {
            // clean controllers of targets
            foreach (KeyValuePair<string, FrameworkElement> kvp in m_propName2UIControlMap)
            {
                // Every mapped target is collapsed first, because
                // checkChildControlsListWithControl can only make controls visible; it never hides
                // them.
                FrameworkElement obj = kvp.Value;
                if (obj != null)
                {
                    obj.Visibility = Visibility.Collapsed;  // default be invisible
                }
            }

            foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
            {
                if (componentToUpdate is wpfCPGroupBox)
                {
                    // Group boxes without a BaseControl, such as the one holding the list of
                    // selected items, take part in no rule.
                    if (((wpfCPGroupBox)componentToUpdate).BaseControl == null)
                        continue;
                    string propName = ((wpfCPGroupBox)componentToUpdate).BaseControl.PropName;
                    // A group box can itself be a rule target, and is decided before its own
                    // visibility is read on the next line.
                    checkChildControlsListWithControl(componentToUpdate, propName);
                    // Mapped child controls are re-checked only while a visible group box exists;
                    // with none, every mapped target stays collapsed.
                    if (componentToUpdate.Visibility != Visibility.Collapsed)
                    {
                        foreach (KeyValuePair<string, FrameworkElement> kvp in m_propName2UIControlMap)
                        {
                            FrameworkElement obj = kvp.Value;
                            if (obj != null && obj is wpfCPBaseCtrl)
                            {
                                wpfCPBaseCtrl ctrl = (wpfCPBaseCtrl)obj;
                                string pname = ctrl.BaseControl.PropName;
                                // Rules combine as "any": if one matching rule applies, the
                                // control becomes visible, and checking it again gives the same
                                // result.
                                checkChildControlsListWithControl(ctrl, pname);
                            }
                        }
                    }
                }
            }
        }
        // visibility relationship matched with current fElm
        private void checkChildControlsListWithControl(FrameworkElement fElm, string targetCtrlPropName)
        {
            // Targets with no property name have no rules.
            if (targetCtrlPropName == null || targetCtrlPropName.Equals(string.Empty))
                return;

            // Rules come from the sheet's current list; without one, visibility stays as set by
            // the caller.
            CPChildControlsList childControlList = m_parentSheet.getCurrentChildControlsList();
            if (childControlList == null)
                return;

            foreach (CPChildControl childControl in childControlList)
            {
                if (childControl != null && childControl.TargetPropName.Equals(targetCtrlPropName))
                {
                    string strCondition = childControl.Condition;
                    // A condition has the form Name=State. Example: "Approved=Checked" shows the
                    // target while the check box named Approved is ticked. A condition without '='
                    // makes the index below throw.
                    string[] splitResults1 = strCondition.Split('=');
                    string strCompareProp = splitResults1[0];
                    string strCondValue = splitResults1[1];
                    // Only check boxes and radio groups can drive a rule; any other name gives
                    // null, and the rule does nothing.
                    wpfCPBaseCtrl ctrl = getRadioOrCheckBoxByPropName(strCompareProp);
                    if (ctrl != null)
                    {
                        if (ctrl is wpfCPCheckBoxCtrl)
                        {
                            wpfCPCheckBoxCtrl parentCtrl = (wpfCPCheckBoxCtrl)ctrl;
                            // An indeterminate check box matches neither Checked nor UnChecked.
                            if (parentCtrl.isChecked().HasValue)
                            {
                                if (parentCtrl.isChecked().Value && strCondValue.Equals("Checked"))
                                    fElm.Visibility = Visibility.Visible;
                                if (!parentCtrl.isChecked().Value && strCondValue.Equals("UnChecked"))
                                    fElm.Visibility = Visibility.Visible;

                            }

                        }
                        else if (ctrl is wpfCPRadioBtnGroup)
                        {
                            wpfCPRadioBtnGroup parentCtrl = (wpfCPRadioBtnGroup)ctrl;
                            // Radio buttons are read from GroupPanel.Children at positions 1 to
                            // getNumRadios(), matching ParentItemID, which counts from 1. Example:
                            // ParentItemID 2 reads Children[2].
                            int radioBtnsCnt = parentCtrl.getNumRadios();
                            for (int i = 1; i <= radioBtnsCnt; ++i)
                            {
                                RadioButton radio = (RadioButton)parentCtrl.GroupPanel.Children[i];
                                if (childControl.ParentItemID == i)
                                {
                                    if (radio.IsChecked.Value && strCondValue.Equals("Checked"))
                                        fElm.Visibility = Visibility.Visible;

                                    if (!radio.IsChecked.Value && strCondValue.Equals("UnChecked"))
                                        fElm.Visibility = Visibility.Visible;

                                    // Once the button with the rule's ID has been checked, the
                                    // remaining buttons are not looked at.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Searches the group boxes' child panels in page order and returns the first check box or
        /// radio group with the given property name, or null.
        /// </summary>
        private wpfCPBaseCtrl getRadioOrCheckBoxByPropName(string propNameIn)
        {
            foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
            {
                if (componentToUpdate is wpfCPGroupBox)
                {

                    foreach (FrameworkElement childComponentToUpdate in ((wpfCPGroupBox)componentToUpdate).GBPanel.Children)
                    {
                        if (childComponentToUpdate != null && childComponentToUpdate is wpfCPCheckBoxCtrl || childComponentToUpdate is wpfCPRadioBtnGroup)
                        {
                            wpfCPBaseCtrl gbItem = (wpfCPBaseCtrl)childComponentToUpdate;
                            // When names repeat, the first control in page order drives the rule.
                            if (propNameIn.Equals(gbItem.BaseControl.PropName))
                            {
                                return gbItem;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a rule target: a group box matches by its own property name before its children
        /// are searched, so it wins over a child with the same name. Returns null when nothing
        /// matches.
        /// </summary>
        private FrameworkElement getControlByPropName(string propNameIn)
        {
            foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
            {
                if (componentToUpdate is wpfCPGroupBox)
                {
                    if (((wpfCPGroupBox)componentToUpdate).BaseControl == null)
                        continue;
                    string propName = ((wpfCPGroupBox)componentToUpdate).BaseControl.PropName;
                    if (propNameIn.Equals(propName))
                        return componentToUpdate;

                    foreach (FrameworkElement childComponentToUpdate in ((wpfCPGroupBox)componentToUpdate).GBPanel.Children)
                    {
                        if (m_parentSheet.isValidChildControl(childComponentToUpdate))
                        {
                            wpfCPBaseCtrl gbItem = (wpfCPBaseCtrl)childComponentToUpdate;

                            if (propNameIn.Equals(gbItem.BaseControl.PropName))
                            {
                                return gbItem;
                            }
                        }
                    }
                }
            }
            // A null result is still stored in the map by initPropNameAndUICtrlMap; the visibility
            // pass skips null entries.
            return null;

        }

        /// <summary>
        /// Must run after LoadLayout has built the page, since it looks controls up on the current
        /// page. Existing entries are overwritten but never removed; clearCtrlMap does that.
        /// </summary>
        public void initPropNameAndUICtrlMap()
        {
            CPChildControlsList childControlList = m_parentSheet.getCurrentChildControlsList();
            if (childControlList == null)
                return;

            foreach (CPChildControl childControl in childControlList)
            {
                if (childControl != null)
                {
                    // Several rules with the same target share one entry, and repeated lookups
                    // give the same control.
                    FrameworkElement fElm = getControlByPropName(childControl.TargetPropName);

                    m_propName2UIControlMap[childControl.TargetPropName] = fElm;
                }
            }
        }


        /// <summary>
        /// Shows each date field's value again, so the picker formats it in the current culture.
        /// </summary>
        public void refreshDateFields()
        {
            foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
            {
                if (componentToUpdate is wpfCPGroupBox)
                {
                    foreach (FrameworkElement childComponentToUpdate in ((wpfCPGroupBox)componentToUpdate).GBPanel.Children)
                    {
                        // The as-cast skips every control that is not a date field.
                        wpfCPDateTimeCtrl dtCtrl = childComponentToUpdate as wpfCPDateTimeCtrl;
                        if (dtCtrl != null)
                        {
                            // "***" stands for differing values and holds no date to format.
                            string dateValue = dtCtrl.GetPropValue();
                            if (!dateValue.Equals("***"))
                                dtCtrl.setValue(dateValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called on every edit. When the session had to show its dialog and resolve lightweight
        /// documents, the other controls are reloaded from the resolved documents; ctrlIn keeps the
        /// user's edit.
        /// </summary>
        public void checkIfLWAndReloadProps(wpfCPBaseCtrl ctrlIn)
        {
            bool bMsgBoxShown = false;
            bool bResolved = m_parentSheet.showLWSetToResolvedDlg(ref bMsgBoxShown);
            // Reloading runs only when the dialog appeared and the documents were resolved; in
            // every other case the page is left as it is.
            if (!bMsgBoxShown || !bResolved)
            {
                return;
            }

            foreach (FrameworkElement componentToUpdate in m_parentSheet.CPPage.Children)
            {
                if (componentToUpdate is wpfCPGroupBox)
                {
                    foreach (FrameworkElement childComponentToUpdate in ((wpfCPGroupBox)componentToUpdate).GBPanel.Children)
                    {
                        if (childComponentToUpdate != ctrlIn && m_parentSheet.isValidChildControl(childComponentToUpdate))
                        {
                            // True makes multi-mode controls fetch their values as well, rather
                            // than returning early.
                            reloadPropsForCtrl((wpfCPBaseCtrl)childComponentToUpdate, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the ApplyTo flag left by the last named group box in the template, or false when
        /// none set it.
        /// </summary>
        public bool CheckIfConfig()
        {
            return m_isCofig;
        }
    }
}
