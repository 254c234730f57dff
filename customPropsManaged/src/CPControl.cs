/*
 * Builds the model for one property control from a Control XML node, reading its type, label,
 * property name, default value and apply-to flag from the attributes. The group box that creates
 * it passes itself in, and postSelectionChange hands changes back to that group so that later
 * dependent combo boxes are refreshed. A WPF element attaches itself through AssociatedWPFElem,
 * and getSelectedItem reads through it. Subclasses run this constructor first and then read their
 * own attributes.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace customPropsManaged
{
    public class CPControl
    {
        public CPControl(CPGroupBox parentGB, XmlNode nodeIn)
        {
            // The parent group is stored before the null check, so a control built without XML
            // still reaches its group through postSelectionChange.
            m_ParentGB = parentGB;
            if (nodeIn == null)
                return;

            // Process Attributes

            foreach (XmlAttribute attr in nodeIn.Attributes)
            {
                string aname = attr.LocalName;
                string str = "";

                switch (aname)
                {
                    case "Type":
                        // A TextBox in Yes/No or Date mode is typed as ComboBox, matching the
                        // CPComboBox the group box creates for it. Type values not listed here
                        // leave Type unchanged.
                        switch (attr.Value)
                        {
                            case "TextBox":
                                if ((nodeIn.Attributes["Mode"] != null) && nodeIn.Attributes["Mode"].Value.Equals("Yes/No"))
                                {
                                    Type = (int)ControlType_e.ComboBox;
                                }
                                else if ((nodeIn.Attributes["Mode"] != null) && nodeIn.Attributes["Mode"].Value.Equals("Date"))
                                {
                                    Type = (int)ControlType_e.ComboBox;
                                }
                                else
                                {
                                    Type = (int)ControlType_e.TextBox;
                                }
                                break;
                            case "ComboBox": Type = (int)ControlType_e.ComboBox; break;
                            case "NumericCtrl": Type = (int)ControlType_e.NumericCtrl; break;
                            case "CheckBox": Type = (int)ControlType_e.CheckBox; break;
                            case "RadioButton": Type = (int)ControlType_e.RadioButton; break;
                        }
                        break;
                    case "Label":
                        // A unit suffix added by an earlier DefaultValue stays after the label.
                        Label = attr.Value + Label;
                        break;
                    case "Mode":
                        str = attr.Value;
                        break;
                    case "PropName":
                        PropName = attr.Value;
                        break;
                    // The unit suffix is appended to whatever Label holds at this point; a Label
                    // attribute that comes later is put in front of it.
                    case "DefaultValue":
                        // Only the four SW- values below add a unit suffix, and only while a sheet
                        // exists; the unit strings come from that sheet.
                        PropVal = attr.Value;
                        wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
                        if (sheet != null)
                        {
                            if (PropVal == "SW-Mass")
                            {
                                Label = Label + " : " + sheet.strMassUnit;
                            }
                            else if (PropVal == "SW-Volume")
                            {
                                Label = Label + " : " + sheet.strVolumeUnit;
                            }
                            else if (PropVal == "SW-Density")
                            {
                                Label = Label + " : " + sheet.strDensityUnit;
                            }
                            else if (PropVal == "SW-SurfaceArea")
                            {
                                Label = Label + " : " + sheet.strSurfaceAreaUnit;
                            }
                        }
                        break;
                    case "ApplyTo":
                        // Only the exact value Config sets true; any other value gives false, and
                        // a missing ApplyTo leaves the default false.
                        if (attr.Value.Equals("Config"))
                            ApplyConfig = true;
                        else
                            ApplyConfig = false;
                        break;
                }

                // str is cleared for each attribute, so this acts only in the pass that read the
                // Mode attribute, and only if Type was already TextBox by then.
                if (Type == (int)ControlType_e.TextBox && str.Equals("Yes/No"))
                    Type = (int)ControlType_e.ComboBox;
            }
        }

        public string ReadOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string Label
        {
            get { return m_Label; }
            set { m_Label = value; }
        }

        public string PropName
        {
            get { return m_PropName; }
            set { m_PropName = value; }
        }

        public string PropVal
        {
            get { return m_PropVal; }
            set { m_PropVal = value; }
        }

        public bool ApplyConfig
        {
            get { return m_ApplyConfig; }
            set { m_ApplyConfig = value; }
        }

        public string LinkedTo
        {
            get { return m_LinkedTo; }
            set { m_LinkedTo = value; }
        }

        public CPGroupBox ParentGroupBox
        {
            get { return m_ParentGB; }
        }

        public wpfCPBaseCtrl AssociatedWPFElem
        {
            get { return m_AssociatedWPFElem; }
            set { m_AssociatedWPFElem = value; }
        }

        /// <summary>
        /// Returns the attached WPF element's selection, or an empty string when no element has
        /// been attached yet.
        /// </summary>
        public string getSelectedItem()
        {
            if (m_AssociatedWPFElem != null)
                return m_AssociatedWPFElem.getSelectedItem();

            return string.Empty;
        }

        /// <summary>
        /// The base returns a new empty list; subclasses such as CPRadioBtnGroup start from it and
        /// add their entries.
        /// </summary>
        public virtual List<string> getListOfItemsInControl()
        { 
            List<string> listOfItems = new List<string>();
            return listOfItems;
        }

        /// <summary>
        /// Asks the parent group to rebuild the items of combo boxes that depend on this control;
        /// the WPF change handlers call this after a user change.
        /// </summary>
        public void postSelectionChange()
        {
            m_ParentGB.UpdateChildrenComboBoxes(this);
        }

        /// <summary>
        /// Holds a ControlType_e value as an int; it keeps its default if the node has no
        /// recognised Type.
        /// </summary>
        int m_Type;

        String m_Label = string.Empty;
        String m_PropName = string.Empty;
        String m_PropVal = string.Empty;
        String m_LinkedTo = string.Empty;
        String m_ReadOnly = string.Empty;

        bool m_ApplyConfig;

        protected CPGroupBox m_ParentGB;
        protected wpfCPBaseCtrl m_AssociatedWPFElem;
    }
}
