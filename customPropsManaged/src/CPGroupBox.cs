/*
 * Turns one group XML node into a group model: its attributes set the label, expanded state and
 * data source settings, and each Control child becomes a typed control model added in document
 * order. Every control is also written into the sheet's property-name map, so a later control with
 * the same PropName replaces the earlier entry there. A MessageBox node keeps only its text and
 * has no controls. After creation, control models call back into UpdateChildrenComboBoxes when
 * their selection changes, and that method walks the list to refresh dependent combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Xml;

namespace customPropsManaged
{
    public class CPGroupBox
    {
        public CPGroupBox(XmlNode nodeIn, bool listGroup = false)
        {
            m_isListGroup = listGroup;

            // Init members as we may have nothing in the xml file for this control
            // precured by sw panel.
            bMessageBox = false;
            m_Label = string.Empty;
            msgText = string.Empty;

            // The sheet is fetched before the MessageBox check but used only afterwards, where its
            // map is read without a null check, so a sheet must exist for any group that is not a
            // message box.
            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();

            // The list is created before the MessageBox return, so ControlList is never null, even
            // for a message box group.
            m_ControlList = new CPControlsList();

            if (nodeIn.LocalName.Equals("MessageBox"))
            {

                bMessageBox = true;
                // InnerText joins all descendant text, and the node's attributes are not read for
                // a message box.
                msgText = nodeIn.InnerText;
                return;
            }

            /////////////////////////////////////////////
            // Process the GB Attributes
            /////////////////////////////////////////////
            foreach (XmlAttribute attr in nodeIn.Attributes)
            {
                string aname = attr.LocalName;

                if (aname.Equals("Label"))
                {
                    GBLabel = attr.Value;
                }
                else if (aname.Equals("DefaultState"))
                {
                    // Only the exact value Expanded keeps the group open; any other value
                    // collapses it, while a missing attribute leaves the default true.
                    if (attr.Value.Equals("Expanded"))
                    {
                        Expanded = true;
                    }
                    else
                        Expanded = false;
                }
                else if (aname.Equals("Path"))
                {
                    SourcePath = attr.Value;
                }
                else if (aname.Equals("SourceType"))
                {
                    if (attr.Value.Equals("Excel"))
                        SourceType = DataSourceType_e.Excel;
                    else if (attr.Value.Equals("MSAccess"))
                        continue;
                }
                else if (aname.Equals("Range"))
                {
                    DataRange = attr.Value;
                }
                else if (aname.Equals("SheetIndex"))
                {
                    // This is the XL sheet # within its source XL file.
                    SheetIndex = Convert.ToInt32(attr.Value);
                }
                else if (aname.Equals("Table"))
                {
                    AccessDataTable = attr.Value;
                }
            }

            // Query the manager for the Dictionary corresponding to
            //  all CP Props controls in the XML we're parsing.
            Dictionary<string, object> cpHashTab = sheet.getPropName2ControlMap();

            /////////////////////////////////////////////
            // Now process each control
            /////////////////////////////////////////////

            if (nodeIn.HasChildNodes)
            {
                CPControl prevControl = null;
                foreach (XmlNode node in nodeIn.ChildNodes)
                {
                    // Child nodes with any other name, including XML comments, are skipped.
                    if (node.Name == "Control")
                    {
                        /////////////////////
                        // Create control of the right type
                        /////////////////////

                        CPControl control = null;   // contains newly created control.
                        // Every Control child must carry a Type attribute, since its value is read
                        // without a null check.
                        switch (node.Attributes["Type"].Value)
                        {
                            case "TextBox":
                                if ((node.Attributes["Mode"] != null) && node.Attributes["Mode"].Value.Equals("Yes/No"))
                                {
                                    // Yes/No and Date text boxes become combo boxes and are given
                                    // null instead of the previous control.
                                    control = new CPComboBox(this, node, null);
                                }
                                else if ((node.Attributes["Mode"] != null) && node.Attributes["Mode"].Value.Equals("Date"))
                                {
                                    control = new CPComboBox(this, node, null);
                                }
                                else
                                {
                                    control = new CPTextBox(this, node);
                                }
                                break;
                            case "ComboBox":
                                // A combo box receives the control created just before it, which
                                // is how a child list is tied to its parent. For example, with
                                // children A then B, B is built with A.
                                control = new CPComboBox(this, node, prevControl);
                                break;
                            case "NumericCtrl":
                                control = new CPNumericCtrl(this, node);
                                break;
                            case "CheckBox":
                                control = new CPCheckBox(this, node);
                                break;
                            case "RadioButton":
                                control = new CPRadioBtnGroup(this, node);
                                break;
                        }

                        // prevControl is updated even when the Type was not recognised, so a
                        // ComboBox that follows such a node receives null.
                        prevControl = control;
                        if (control != null)
                        {
                            // Add this newly created contol to parent GB's control vector.
                            m_ControlList.Add(control);
                            if (cpHashTab != null)
                                cpHashTab[control.PropName] = control;
                        }
                    }
                }
            }
        }

        public CPControlsList ControlList
        {
            get { return m_ControlList; }
        }

        /// <summary>
        /// Linear search that returns the first control whose PropName equals name, or null when
        /// none matches.
        /// </summary>
        public CPControl getChildbyName(string name)
        {
            foreach (CPControl cont in m_ControlList)
            {
                if (cont != null && cont.PropName == name)
                    return cont;
            }

            return null; // no children
        }

        /// <summary>
        /// Walks the controls in list order and, once controlUpdated is passed, rebuilds every
        /// later CPComboBox that has parents and counts controlUpdated as a direct or indirect
        /// parent. Only later entries are checked because a combo box is created with the control
        /// before it. For example, with combos A, B (built with A) and C (built with B), changing A
        /// rebuilds B and then C.
        /// </summary>
        public void UpdateChildrenComboBoxes(CPControl controlUpdated)
        {
            // only if != null, can this method be executed
            if (m_ControlList != null && UpdateOfChildrenInProgress == false)
            {
                // Rebuilding a combo box can change its selection and call back here through
                // postSelectionChange; while the flag is set those nested calls do nothing, since
                // this loop already reaches every descendant.
                UpdateOfChildrenInProgress = true;
                bool bParentFound = false;
                bool bClearItemsAssumeAllChildrenHaveOnlyOneParent = false;

                foreach (CPControl cont in m_ControlList)
                {
                    CPComboBox cpcb = cont as CPComboBox;
                    if (cont == controlUpdated)
                    {
                        bParentFound = true; // start updating children
                    }
                    else
                    {
                        if (cpcb != null && bParentFound == true)
                        {
                            if (cpcb.getParentControlList().Count > 0)
                            {
                                if (cpcb.isDirectOrIndirectParent(controlUpdated))
                                {
                                    wpfCPComboBox myWPFCPCMB = cpcb.AssociatedWPFElem as wpfCPComboBox;
                                    if (bClearItemsAssumeAllChildrenHaveOnlyOneParent == false || UpdateOfChildrenInProgress == true)
                                    {
                                        // Update the items list in combo box & set the sel'n to 1st item.
                                        cpcb.modifyComboBoxItemsBasedOnParentSelection();
                                        bClearItemsAssumeAllChildrenHaveOnlyOneParent = true; // now all descendants' items list will be cleared
                                    }
                                    else
                                    {
                                        if (myWPFCPCMB != null)
                                        {
                                            myWPFCPCMB.clearItems();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Cleared once the walk ends so that the next user change can start a new update.
                UpdateOfChildrenInProgress = false;
            }
        }


        public string GBLabel
        {
            get { return m_Label; }
            set { m_Label = value; }
        }

        public string PropName
        {
            get { return m_PropName; }
            set { m_PropName = value; }
        }

        public bool Expanded
        {
            get { return m_Expanded; }
            set { m_Expanded = value; }
        }

        public string messageBoxText
        {
            get { return msgText; }
            set { msgText = value; }
        }

        public bool isMessageBox()
        {
            return bMessageBox;
        }

        public DataSourceType_e SourceType
        {
            get { return m_SrcType; }
            set { m_SrcType = value; }
        }

        public string SourcePath
        {
            get { return m_SrcPath; }
            set { m_SrcPath = value; }
        }

        public string DataRange
        {
            get { return m_Range; }
            set { m_Range = value; }
        }

        public int SheetIndex
        {
            get { return m_SheetIndex; }
            set { m_SheetIndex = value; }
        }

        public string AccessDataTable
        {
            get { return m_Table; }
            set { m_Table = value; }
        }

        public bool IsListGroup
        {
            get { return m_isListGroup; }
            set { m_isListGroup = value; }
        }

        public bool UpdateOfChildrenInProgress
        {
            get { return m_UpdateOfChildrenInProgress; }
            set { m_UpdateOfChildrenInProgress = value; }
        }


        // Members
        string msgText;
        bool bMessageBox;

        private CPControlsList m_ControlList;

        private string m_Label = string.Empty;
        private bool m_Expanded = true; // default state
        private string m_PropName = string.Empty;
        private string m_SrcPath = string.Empty;
        private string m_Range = string.Empty;
        private string m_Table = string.Empty;
        /// <summary>
        /// Used when the SheetIndex attribute is absent.
        /// </summary>
        private int m_SheetIndex = 1;

        bool m_isListGroup;
        /// <summary>
        /// Left at the enum's default when SourceType is missing or is not Excel.
        /// </summary>
        private DataSourceType_e m_SrcType; 

        // Flag to make sure we're not recursively
        //  updating children comboboxes.
        bool m_UpdateOfChildrenInProgress;
    }
}
