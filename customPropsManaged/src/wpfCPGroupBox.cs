/*
 * Builds the contents of one group box on a custom property page from its CPGroupBox node when the
 * box loads. A message-box node becomes a single text control. Otherwise each CPControl becomes a
 * WPF control chosen by its type and filled with values read through the page's session interface.
 * In multi mode, one value is shown when all match, and "***" is shown with the value list kept in
 * PropList when they differ. In single mode, a value is taken first from the is3DExpCompatible
 * path, then from the stored property, then from the node's PropVal. Each control is then locked
 * if linked, given a tooltip and marked Inited. The box flagged last on the page then runs the
 * page layout's map and visibility processing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace customPropsManaged
{
    /// <summary>
    /// Ordered collection of group box nodes with no members beyond Collection&lt;T&gt;, so
    /// duplicates and nulls are accepted.
    /// </summary>
    public class CPGroupBoxList : System.Collections.ObjectModel.Collection<CPGroupBox>
    {
    }


    /// <summary>
    /// Interaction logic for wpfCPGroupBox.xaml
    /// </summary>
    public partial class wpfCPGroupBox : UserControl
    {
        /// <summary>
        /// Owning page. It supplies the session interface, the multi-mode flag, value types and the
        /// page layout, and it is dereferenced in the constructor, so it must not be null.
        /// </summary>
        private wpfCustomPropsSheet m_parentPage;

        private CPGroupBox m_groupBoxNode;

        /// <summary>
        /// Set false by the constructor and changed only through LastGroupBoxOnPage. OnLoaded runs
        /// the page-wide layout steps only when it is true.
        /// </summary>
        private bool m_LastGroupBoxOnPage;

        /// <summary>
        /// Read once at construction for SetValueFor3DExpCompatibility. setUpToolTip asks the
        /// session again on each call instead of using this field.
        /// </summary>
        private bool is3DExpCompatible;

        public wpfCPGroupBox(wpfCustomPropsSheet parentPage, CPGroupBox gbNodeIn)
        {
            this.m_parentPage = parentPage;
            this.m_groupBoxNode = gbNodeIn;
            this.m_LastGroupBoxOnPage = false;
            is3DExpCompatible = m_parentPage.SwSessionInterface.is3DExperienceCompatible();
            InitializeComponent();
        }

        /// <summary>
        /// Added for Bug 1312983
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Clicking the box clears the page's remembered focused text box.
            if (m_parentPage != null)
            {
                m_parentPage.TextBoxWithFocus = null;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A message-box node gets the fixed header "Message" and one text control. Its control
            // list is not read.
            if (m_groupBoxNode != null && m_groupBoxNode.isMessageBox())
            {
                this.setLabel("Message");
                wpfCPMsgBoxCtrl msgBox = new wpfCPMsgBoxCtrl();
                msgBox.setText(m_groupBoxNode.messageBoxText);
                //Bug 1041383 - 16-05-15 - Message box text color changes after text field change.
                msgBox.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                GBPanel.Children.Add(msgBox);
            }
            else if (m_groupBoxNode != null)
            {
                this.setLabel(m_groupBoxNode.GBLabel);
                CPControlsList ctrlList = m_groupBoxNode.ControlList;
                bool contiansComboBx = false;
                // Records the first radio button group or check box only. Text, combo and numeric
                // controls never become this control.
                CPControl firstCPControl = null;
                foreach (CPControl c in ctrlList)
                {
                    wpfCPBaseCtrl ctrl = null;
                    // Type is compared as an int. A value outside these five cases leaves ctrl
                    // null, so nothing is added for that node.
                    switch (c.Type)
                    {
                        case (int)ControlType_e.TextBox:
                            ctrl = this.initTextBoxCtrl(c);
                            break;
                        case (int)ControlType_e.ComboBox:
                            ctrl = this.initComboBoxCtrl(c);
                            contiansComboBx = true;
                            break;
                        case (int)ControlType_e.NumericCtrl:
                            ctrl = this.initNumericControl(c);
                            break;
                        case (int)ControlType_e.RadioButton:
                            ctrl = this.initRadioButtonsGroup(c);
                            if (firstCPControl == null)
                            {
                                firstCPControl = c;
                            }                           
                            break;
                        case (int)ControlType_e.CheckBox:
                            ctrl = this.initCheckBoxControl(c);
                            if (firstCPControl == null)
                            {
                                firstCPControl = c;
                            }
                            break;
                    }

                    if (ctrl != null)
                    {
                        this.GBPanel.Children.Add(ctrl);
                        // Inited is set only after the value is filled in and the control is in
                        // the panel. Handlers that check Inited, such as the date control's text
                        // and focus handlers, therefore ignore events raised during setup.
                        ctrl.Inited = true;
                    }
                }
                //Bug 1520104  06-19-2017 - If the combo box and following controls are conditionally dependent, trigger first control to reset visibilty  
                if (contiansComboBx && firstCPControl != null)
                {
                    // When the box holds a combo box and a radio or check control, the first such
                    // control re-runs its selection logic to reset dependent visibility. Dirty is
                    // then set back to false because this is not a user edit.
                    firstCPControl.postSelectionChange();
                    wpfCustomPropsSheet ps = customPropsSheetCreator.getSheet();
                    ps.Dirty = false;// set dirty flag to false.
                }
            }

            // Page-wide steps run only from the box flagged last, so the flag must be set before
            // Loaded fires. The name-to-control map is built first, then visibility is processed.
            if (LastGroupBoxOnPage && (m_parentPage != null))
            {
                CPPageLayout plObj = m_parentPage.getActivePageLayout();
                if (plObj != null)
                {
                    plObj.initPropNameAndUICtrlMap();
                    plObj.processChildControlsVisibilty();
                }
            }
        }

        public void setLabel(string strIn)
        {
            // GBHeader holds both the header text and the expanded state that expand and collapse
            // change.
            GBHeader.Header = strIn;
        }

        public void expand()
        {
            GBHeader.IsExpanded = true;
        }

        public void collapse()
        {
            GBHeader.IsExpanded = false;
        }

        /// <summary>
        /// Chooses among four paths: the linked-property display (SWProperty mode) or a plain text
        /// box, each in multi or single mode. In multi mode an empty value list leaves the result
        /// null, so OnLoaded adds nothing for this node.
        /// </summary>
        private wpfCPBaseCtrl initTextBoxCtrl(CPControl ctrl)
        {
            //Added for Bug 1424427 - start
            wpfCPBaseCtrl wpfCtrl = null;
            // A direct cast, so a TextBox-typed node that is not a CPTextBox throws
            // InvalidCastException.
            CPTextBox concreteCtrl = (CPTextBox)ctrl;

            if (concreteCtrl.TBMode == CPTextBox.ControlModeTextBox_e.SWProperty)
            {
                if (m_parentPage.isMultiMode())
                {
                    List<string> valList = new List<string>();
                    List<string> unresolvedValList = new List<string>();
                    bool allAreSame = false;
                    // Fills valList with resolved values and unresolvedValList with unresolved
                    // ones. When all match, only entry 0 of each list is read, so
                    // unresolvedValList needs an entry whenever valList has one.
                    m_parentPage.SwSessionInterface.getSWLinkedProperties(concreteCtrl.PropName, concreteCtrl.LinkedTo,
                                    ctrl.ApplyConfig, valList, unresolvedValList, ref allAreSame);
                    if (valList.Count != 0)
                    {
                        if (allAreSame == true)
                        {
                            //DLL result: all control values are the same then single mode otherwise multiple mode(custom controls) 
                            // Labels with Links
                            if (concreteCtrl.LinkedTo.Equals("SW-Material"))
                            {
                                // A link to "SW-Material" is shown as a material combo. Any other
                                // link is shown as a label.
                                wpfCPMaterialCombo mLabel = new wpfCPMaterialCombo(ctrl);
                                mLabel.setLabelAndValue(ctrl.Label, valList[0]);
                                mLabel.UnresolvedPropValue = unresolvedValList[0];
                                wpfCtrl = mLabel;
                            }
                            else
                            {
                                wpfCPLabelCtrl lCtrl = new wpfCPLabelCtrl(ctrl);
                                lCtrl.setLabelAndValue(ctrl.Label, valList[0]);
                                lCtrl.UnresolvedPropValue = unresolvedValList[0];
                                wpfCtrl = lCtrl;
                            }
                        }
                        else
                        {
                            if (concreteCtrl.LinkedTo.Equals("SW-Material"))
                            {
                                // Differing values show "***", and both lists are kept on the
                                // control for its tooltip.
                                wpfCPMaterialCombo mLabel = new wpfCPMaterialCombo(ctrl);
                                mLabel.PropList = valList;
                                mLabel.UnresolvedPropList = unresolvedValList;
                                mLabel.setLabelAndValue(ctrl.Label, "***");
                                wpfCtrl = mLabel;
                            }
                            else
                            {
                                wpfCPLabelCtrl lCtrl = new wpfCPLabelCtrl(ctrl);
                                lCtrl.PropList = valList;
                                lCtrl.UnresolvedPropList = unresolvedValList;
                                lCtrl.setLabelAndValue(ctrl.Label, "***");
                                wpfCtrl = lCtrl;
                            }
                        }
                    }
                }
                else
                {//IF SINGLE MODE
                    string unresolvedPropValStr = "";
                    // Returns the resolved value and fills unresolvedPropValStr by ref with the
                    // unresolved text.
                    string propVal = m_parentPage.SwSessionInterface.getSWLinkedPropertyVal(concreteCtrl.PropName,
                        concreteCtrl.LinkedTo, ctrl.ApplyConfig, ref unresolvedPropValStr);

                    //Bug 1424427 - 28-10-15 - Dimension to property link functioning randomly  
                    if (concreteCtrl.LinkedTo.Equals("SW-Material"))
                    {
                        wpfCPMaterialCombo mLabel = new wpfCPMaterialCombo(ctrl);
                        mLabel.UnresolvedPropValue = unresolvedPropValStr;
                        mLabel.setLabelAndValue(ctrl.Label, propVal);
                        // Bug 1518184 - 5/8/2017 - SOLIDWORKS R2017 task pane and property manager is no longer in use mode after creating new document 
                        if(m_parentPage.getPageContext() == (int)wpfCustomPropsSheet.SwContext_e.PM_CONTEXT)
                        {
                            mLabel.setReadOnly("True");
                        }
                        else
                        {
                            mLabel.setReadOnly(concreteCtrl.ReadOnly);
                        }
                        // setReadOnly takes strings, so the link test is turned into "True" or
                        // "False".
                        bool res = m_parentPage.SwSessionInterface.isLinkedProp(concreteCtrl.PropName, concreteCtrl.ApplyConfig);
                        string isDim = "False";
                        if (res == true)
                        {
                            isDim = "True";
                        }
                        // setReadOnly("False") does not enable a field that an earlier "True"
                        // disabled, so the field stays read-only if the context, the template or
                        // the link asks for it.
                        mLabel.setReadOnly(concreteCtrl.ReadOnly);
                        mLabel.setReadOnly(isDim);
                        wpfCtrl = mLabel;
                    }
                    else
                    {
                        // A non-material linked label gets its value but no read-only call here.
                        wpfCPLabelCtrl lCtrl = new wpfCPLabelCtrl(ctrl);
                        lCtrl.setLabelAndValue(ctrl.Label, propVal);
                        lCtrl.UnresolvedPropValue = unresolvedPropValStr;
                        wpfCtrl = lCtrl;
                    }
                }
            }
            else
            {
                // Plain text box path: values are read as PropValueTypes_e.Text in multi mode.
                if (m_parentPage.isMultiMode())
                {
                    List<string> valList = new List<string>();
                    bool allAreSame = false;
                    m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                    (int)(PropValueTypes_e.Text), valList, ref allAreSame);
                    if (valList.Count != 0)
                    {
                        if (allAreSame == true)
                        {
                            wpfCPTextBoxCtrl tCtrl = new wpfCPTextBoxCtrl(ctrl);
                            tCtrl.setLabel(ctrl.Label);
                            tCtrl.setValue(valList[0]);
                            wpfCtrl = tCtrl;
                        }
                        else
                        {
                            // Differing values show "***" with the full list kept in PropList.
                            wpfCPTextBoxCtrl tCtrl = new wpfCPTextBoxCtrl(ctrl);
                            tCtrl.setLabel(ctrl.Label);
                            tCtrl.PropList = valList;
                            tCtrl.setValue("***");
                            wpfCtrl = tCtrl;
                        }
                    }
                }
                else
                {//IF SINGLE MODE
                    wpfCPTextBoxCtrl tCtrl = new wpfCPTextBoxCtrl(ctrl);
                    tCtrl.setLabel(ctrl.Label);
                    string initPropVal = string.Empty;
                    string unresolvedPropVal = string.Empty;
                    // Asks the page which value type this control reads, for use by the
                    // is3DExpCompatible shortcut.
                    PropValueTypes_e valTypes = m_parentPage.getValueType(tCtrl, ctrl);
                    string retStr = string.Empty;
                    // When the shortcut supplies a value, updatetextBoxState is skipped, so
                    // initPropVal stays empty and the marker check below never locks the box.
                    if (SetValueFor3DExpCompatibility(ctrl, valTypes, out retStr))
                    {
                        tCtrl.setValue(retStr);
                    }
                    else
                    {
                        updatetextBoxState(ctrl, tCtrl, ref initPropVal);
                    }
                    bool res = m_parentPage.SwSessionInterface.isLinkedProp(ctrl.PropName, ctrl.ApplyConfig);
                    string isDim = "False";
                    if (res == true)
                    {
                        isDim = "True";
                    }
                    // setReadOnly("False") does not enable a box that an earlier "True" disabled,
                    // so the field is read-only if the template, the link or an expression asks
                    // for it.
                    tCtrl.setReadOnly(ctrl.ReadOnly);
                    tCtrl.setReadOnly(isDim);
                    // initPropVal holds the unresolved text from updatetextBoxState. Text
                    // containing either marker makes the box read-only.
                    if (initPropVal.Contains("$PLMPRP") || initPropVal.Contains("$PRP"))
                    {
                        tCtrl.setReadOnly("True");
                    }
                    wpfCtrl = tCtrl;

                }
            }

            //Added for Bug 1424427 - end
            bool configFlag = ctrl.ApplyConfig;  //Bug 1133759
            // The tooltip step runs on every path. A null wpfCtrl is handled inside setUpToolTip.
            this.setUpToolTip(configFlag, wpfCtrl); //Bug 1157084

            // returning available result
            return wpfCtrl;
        }

        /// <summary>
        /// The DateAsCalendar mode produces a date picker control. Every other combo mode produces
        /// a wpfCPComboBox.
        /// </summary>
        private wpfCPBaseCtrl initComboBoxCtrl(CPControl ctrl)
        {
            wpfCPBaseCtrl wpfCtrl = null;
            // A direct cast, so a ComboBox-typed node that is not a CPComboBox throws.
            CPComboBox concreteCtrl = (CPComboBox)ctrl;
            if (concreteCtrl.CBMode == ControlModeComboBox_e.DateAsCalendar)
            {
                wpfCPDateTimeCtrl dp = new wpfCPDateTimeCtrl(ctrl);
                dp.setLabel(ctrl.Label);
                wpfCtrl = dp;
                if (m_parentPage.isMultiMode())
                {
                    List<string> valList = new List<string>();
                    bool allAreSame = false;
                    // Dates are always read as PropValueTypes_e.Date here.
                    m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                    (int)(PropValueTypes_e.Date), valList, ref allAreSame);
                    if (valList.Count != 0)
                    {
                        if (allAreSame == true)
                        {
                            // The star display is cleared before the shared value is set.
                            dp.hideProxy();
                            dp.setValue(valList[0]);
                        }
                        else
                        {
                            dp.PropList = valList;
                            dp.showStars();
                        }
                    }
                }
                else
                {//IF SINGLE MODE
                    dp.hideProxy();

                    string initPropVal = string.Empty;
                    int valueType = (int)m_parentPage.getValueType(dp, ctrl);
                    string retStr = string.Empty;
                    // The shortcut is asked for a Date value directly, not the type returned by
                    // getValueType.
                    if (SetValueFor3DExpCompatibility(ctrl, PropValueTypes_e.Date, out retStr))
                    {
                        dp.setValue(retStr);
                    }
                    else
                    {
                        updateDateAsCalendarState(ctrl, dp);
                    }
                    bool res = m_parentPage.SwSessionInterface.isLinkedProp(ctrl.PropName, ctrl.ApplyConfig);
                    string isDim = "False";
                    if (res == true)
                    {
                        isDim = "True";
                    }
                    // Only the link decides the date control's state, and only in single mode. Not
                    // linked gives "False", which re-enables the picker.
                    dp.setReadOnly(isDim);
                }
            }
            else
            {
                wpfCPComboBox cb = new wpfCPComboBox(concreteCtrl);
                if (m_parentPage.isMultiMode())
                {
                    List<string> valList = new List<string>();
                    bool allAreSame = false;
                    // Non-date combos read values with the type given by getValueType.
                    int valueType = (int)m_parentPage.getValueType(cb, ctrl);
                    m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                    valueType, valList, ref allAreSame);
                    if (valList.Count != 0)
                    {
                        if (allAreSame == true)
                        {
                            cb.setValueToStr(valList[0]);
                        }
                        else
                        {
                            cb.PropList = valList;
                            cb.showStars();
                        }
                    }
                }
                else
                {//IF SINGLE MODE
                    string initPropVal = string.Empty;
                    PropValueTypes_e valTypes = m_parentPage.getValueType(cb, ctrl);
                    string retStr = string.Empty;
                    if (SetValueFor3DExpCompatibility(ctrl, valTypes, out retStr))
                    {
                        cb.setValueToStr(retStr);
                    }
                    else
                    {
                        updateComboBoxState(ctrl, concreteCtrl, ref cb);
                    }
                }
                wpfCtrl = cb;
                // For non-date combos the link check runs in both multi and single mode.
                bool res = m_parentPage.SwSessionInterface.isLinkedProp(ctrl.PropName, ctrl.ApplyConfig);
                string isDim = "False";
                if (res)
                {
                    isDim = "True";
                }
                cb.setReadOnly(isDim);
            }
            bool configFlag = ctrl.ApplyConfig;
            this.setUpToolTip(configFlag, wpfCtrl);
            return wpfCtrl;
        }

        /// <summary>
        /// In multi mode, mixed values show the proxy and stars. In single mode the proxy is hidden
        /// before a value is set.
        /// </summary>
        private wpfCPBaseCtrl initNumericControl(CPControl ctrl)
        {
            wpfCPNumericCtrl nc = new wpfCPNumericCtrl(ctrl);
            nc.setLabel(ctrl.Label);
            wpfCPBaseCtrl wpfCtrl = nc;
            if (m_parentPage.isMultiMode())
            {
                List<string> valList = new List<string>();
                bool allAreSame = false;
                // Numbers are read as PropValueTypes_e.Number.
                m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                (int)(PropValueTypes_e.Number), valList, ref allAreSame);
                if (valList.Count != 0)
                {
                    if (allAreSame == true)
                    {
                        nc.hideProxy();
                        nc.setFromStringValue(valList[0]);
                    }
                    else
                    {
                        nc.showProxy();
                        nc.PropList = valList;
                        nc.showStars();
                    }
                }
            }
            else
            {//IF SINGLE MODE
                nc.hideProxy();
                string initPropVal = string.Empty;
                PropValueTypes_e valTypes = m_parentPage.getValueType(nc, ctrl);
                string retStr = string.Empty;
                if (SetValueFor3DExpCompatibility(ctrl, valTypes, out retStr))
                {
                    nc.setFromStringValue(retStr);
                }
                else
                {
                    // With no stored property, the numeric value comes from the node's PropVal.
                    updateNumericControlState(ctrl, ref nc);
                }
                bool res = m_parentPage.SwSessionInterface.isLinkedProp(ctrl.PropName, ctrl.ApplyConfig);
                string isDim = "False";
                if (res == true)
                {
                    isDim = "True";
                }
                // Read-only state follows the link only in single mode.
                nc.setReadOnly(isDim);
            }
            bool configFlag = ctrl.ApplyConfig;
            this.setUpToolTip(configFlag, wpfCtrl);
            return wpfCtrl;
        }

        private wpfCPBaseCtrl initRadioButtonsGroup(CPControl ctrl)
        {
            // The group receives this box as well as its node, and the direct cast throws for a
            // node that is not a CPRadioBtnGroup.
            wpfCPRadioBtnGroup rc = new wpfCPRadioBtnGroup((CPRadioBtnGroup)ctrl,this);
            CPRadioBtnGroup concreteCtrl = ctrl as CPRadioBtnGroup;
            if (concreteCtrl != null)
            {
                rc.setCaption(concreteCtrl.RadioGroupCaption);
            }
            wpfCPBaseCtrl wpfCtrl = rc;

            if (m_parentPage.isMultiMode())
            {
                List<string> valList = new List<string>();
                bool allAreSame = false;
                m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                (int)(PropValueTypes_e.Text), valList, ref allAreSame);
                if (valList.Count != 0)
                {
                    if (allAreSame == true)
                    {
                        rc.setActiveButton(valList[0]);
                    }
                    else
                    {
                        rc.PropList = valList;
                        // Mixed values are passed to setActiveButton as "***", with the list kept
                        // in PropList.
                        rc.setActiveButton("***");
                    }
                }
            }
            else
            {
                string initPropVal = string.Empty;
                PropValueTypes_e valTypes = m_parentPage.getValueType(rc, ctrl);
                string retStr = string.Empty;
                if (SetValueFor3DExpCompatibility(ctrl, valTypes, out retStr))
                {
                    rc.setActiveButton(retStr);
                }
                else
                {
                    // Falls back to updateRadioButtonState, which sets nothing when no stored
                    // property is found.
                    updateRadioButtonState(ctrl, ref rc);
                }
                bool res = m_parentPage.SwSessionInterface.isLinkedProp(ctrl.PropName, ctrl.ApplyConfig);
                string isDim = "False";
                if (res == true)
                {
                    isDim = "True";
                }
                rc.setReadOnly(isDim);
            }
            bool configFlag = ctrl.ApplyConfig;
            this.setUpToolTip(configFlag, wpfCtrl);
            return wpfCtrl;
        }

        /// <summary>
        /// Check box values are read as Text. The link-based read-only step runs in both modes.
        /// </summary>
        private wpfCPBaseCtrl initCheckBoxControl(CPControl ctrl)
        {
            wpfCPCheckBoxCtrl cb = new wpfCPCheckBoxCtrl(ctrl);
            cb.setLabel(ctrl.Label);
            wpfCPBaseCtrl wpfCtrl = cb;
            if (m_parentPage.isMultiMode())
            {
                List<string> valList = new List<string>();
                bool allAreSame = false;
                m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                (int)(PropValueTypes_e.Text), valList, ref allAreSame);
                if (valList.Count != 0)
                {
                    if (allAreSame == true)
                    {
                        cb.setCheckState(valList[0]);
                    }
                    else
                    {
                        cb.PropList = valList;
                        // Mixed values are passed to setCheckState as "***".
                        cb.setCheckState("***");
                    }
                }
            }
            else
            {
                string initPropVal = string.Empty;
                PropValueTypes_e valTypes = m_parentPage.getValueType(cb, ctrl);
                string retStr = string.Empty;
                if (SetValueFor3DExpCompatibility(ctrl, valTypes, out retStr))
                {
                    cb.setCheckState(retStr);
                }
                else
                {
                    updateCheckBoxState(ctrl, ref cb);
                }
            }
            // Unlike the date, numeric and radio paths, this check runs after both branches.
            bool res = m_parentPage.SwSessionInterface.isLinkedProp(ctrl.PropName, ctrl.ApplyConfig);
            string isDim = "False";
            if (res == true)
            {
                isDim = "True";
            }
            cb.setReadOnly(isDim);
            bool configFlag = ctrl.ApplyConfig;
            this.setUpToolTip(configFlag, wpfCtrl);

            return wpfCtrl;
        }

        // Added for 3DExp Integration
        private bool SetValueFor3DExpCompatibility(CPControl ctrl, PropValueTypes_e valType, out string retStr)
        {
            // Applies only when is3DExpCompatible was true at construction and the control is not
            // per-configuration. Otherwise it returns false with an empty retStr.
            if (is3DExpCompatible)
            {
                List<string> valList = new List<string>();
                bool allAreSame = false;
                if (!ctrl.ApplyConfig)
                {
                    // Returns the first value whether or not allAreSame is set. For example, a
                    // valList of ["A", "B"] gives "A" and true.
                    m_parentPage.SwSessionInterface.getSWProperties(ctrl.PropName, ctrl.ApplyConfig,
                                            (int)(valType), valList, ref allAreSame);
                    // An empty list means the property does not exist; the control is then
                    // read the usual way by the caller.
                    if (valList.Count != 0)
                    {
                        retStr = valList[0];
                        return true;
                    }
                }
            }
            retStr = "";
            return false;

        }


        /// <summary>
        /// Clears unresolvedVal, asks the page for the value type and lets the session fill both
        /// ref strings. The returned bool reports whether the property was found.
        /// </summary>
        private bool getSWProperty(CPControl ctrl, wpfCPBaseCtrl baseCtrl, ref string retStr, ref string unresolvedVal)
        {
            unresolvedVal = string.Empty;
            int valueType = (int)m_parentPage.getValueType(baseCtrl, ctrl);
            return m_parentPage.SwSessionInterface.getSWProperty(ctrl.PropName, ctrl.ApplyConfig, valueType, ref unresolvedVal, ref retStr);
        }

        /// <summary>
        /// Fills the box from the stored property and hands the unresolved text back through
        /// strPropValue. strPropValue stays empty when nothing is found.
        /// </summary>
        private void updatetextBoxState(CPControl ctrl, wpfCPTextBoxCtrl tb, ref string strPropValue)
        {
            string unresponedPropVal = string.Empty;
            string retStr = string.Empty; ;
            strPropValue = string.Empty;
            if (getSWProperty(ctrl, tb, ref retStr, ref unresponedPropVal))
            {
                strPropValue = unresponedPropVal;
                //Bug 39976  - 10-08-2015 - Label as Control not retrieving properly
                if (unresponedPropVal.Equals(string.Empty))
                {
                    // No unresolved text: the resolved value is shown as is.
                    tb.setValue(retStr);
                }
                //Bug 39976 --> check if prop is linked else just set the property value without dim & value. 
                else if (!unresponedPropVal.Equals(retStr))
                {
                    // Unresolved text that differs from the resolved value, such as "abc" against
                    // "12", is shown as a linked dimension with its value.
                    tb.setLinkedDimAndResolvedValue(unresponedPropVal, retStr, false); //linked to dimension
                }
                else
                {
                    // Unresolved text equal to the resolved value is not a link, so only the value
                    // is shown.
                    tb.setValue(retStr);
                }
            }
            else
            {
                //No SW prop found. Set textbox value directly from XML file
                tb.setValue(ctrl.PropVal);
            }
        }

        /// <summary>
        /// Uses the resolved value when found and otherwise the node's PropVal.
        /// </summary>
        private void updateDateAsCalendarState(CPControl ctrl, wpfCPDateTimeCtrl dp)
        {
            string unresponedPropVal = string.Empty;
            string retStr = string.Empty; ;
            if (getSWProperty(ctrl, dp, ref retStr, ref unresponedPropVal))
            {
                dp.setValue(retStr);
            }
            else
            {
                //No SW prop found. Set combo box value directly from XML file
                dp.setValue(ctrl.PropVal);
            }
        }


        /// <summary>
        /// When the property is not found, YesNo mode uses PropVal as the text. Other modes read
        /// PropVal as an index: "2" selects index 2, and unparsable text such as "Red" leaves the
        /// selection unchanged.
        /// </summary>
        private void updateComboBoxState(CPControl ctrl, CPComboBox cbox, ref wpfCPComboBox cb)
        {
            string unresponedPropVal = string.Empty;
            string retStr = string.Empty; ;
            if (getSWProperty(ctrl, cb, ref retStr, ref unresponedPropVal))
            {
                cb.setValueToStr(retStr);
            }
            else
            {
                //No SW prop found. Set combo box value directly from XML file
                if (cbox.CBMode == ControlModeComboBox_e.YesNo)
                {
                    cb.setValueToStr(ctrl.PropVal);
                }
                else
                {
                    int index = 0;
                    if (Int32.TryParse(ctrl.PropVal, out index))
                    {
                        cb.SetSelectedIndex(index);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the resolved value when found and otherwise the node's PropVal.
        /// </summary>
        private void updateNumericControlState(CPControl ctrl, ref wpfCPNumericCtrl nc)
        {
            string unresponedPropVal = string.Empty;
            string retStr = string.Empty; ;
            if (getSWProperty(ctrl, nc, ref retStr, ref unresponedPropVal))
            {
                nc.setFromStringValue(retStr);

            }
            else
            {
                //No SW prop found. Set combo box value directly from XML file
                nc.setFromStringValue(ctrl.PropVal);
            }
        }

        /// <summary>
        /// Uses the unresolved text, not the resolved value, to pick the button. Nothing is set
        /// when the property is not found.
        /// </summary>
        private void updateRadioButtonState(CPControl ctrl, ref wpfCPRadioBtnGroup rc)
        {
            string unresponedPropVal = string.Empty;
            string retStr = string.Empty; ;
            if (getSWProperty(ctrl, rc, ref retStr, ref unresponedPropVal))
            {
                rc.setActiveButton(unresponedPropVal);
            }
        }


        /// <summary>
        /// Prefers the unresolved text when there is any. Without a stored property, only a PropVal
        /// of exactly "1" checks the box, and anything else, such as "0" or "true", unchecks it.
        /// </summary>
        private void updateCheckBoxState(CPControl ctrl, ref wpfCPCheckBoxCtrl cb)
        {
            string unresponedPropVal = string.Empty;
            string retStr = string.Empty; ;
            if (getSWProperty(ctrl, cb, ref retStr, ref unresponedPropVal))
            {
                if (unresponedPropVal.Equals(string.Empty))
                {
                    cb.setCheckState(retStr);
                }
                else
                {
                    cb.setCheckState(unresponedPropVal);
                }
            }
            else
            {
                //No SW prop found. Set check box state directly from XML file
                if (ctrl.PropVal.Equals("1"))
                {
                    cb.setCheck(true);
                }
                else
                {
                    cb.setCheck(false);
                }
            }
        }

        /// <summary>
        /// Must be set before the box loads to have any effect, since only OnLoaded reads it.
        /// </summary>
        public bool LastGroupBoxOnPage
        {
            get
            {
                return m_LastGroupBoxOnPage;
            }
            set
            {
                this.m_LastGroupBoxOnPage = value;
            }
        }

        /// <summary>
        /// OnLoaded reads this node when it runs.
        /// </summary>
        public CPGroupBox BaseControl
        {
            get
            {
                return m_groupBoxNode;
            }
            set
            {
                this.m_groupBoxNode = value;
            }
        }

        /// <summary>
        /// Picks one of four translated strings. If the is3DExpCompatible test holds and the
        /// control is not per-configuration, the text depends on whether the control's value is
        /// "***". Otherwise it depends on isConfig alone. For a date control this tooltip sits on
        /// the outer control, while its value-list tooltip sits on the inner picker.
        /// </summary>
        public void setUpToolTip(bool isConfig, wpfCPBaseCtrl newctrl)
        {
            //Bug 1157084 - added new function to create tool tip
            if (newctrl == null)
            {
                return; //Exception check
            }
            ToolTip customPropCtrlToolTip = new ToolTip();
            customPropCtrlToolTip.IsEnabled = true;
            StackPanel panel = new StackPanel();
            TextBlock tooltipLabel = new TextBlock();
            if (m_parentPage.SwSessionInterface.is3DExperienceCompatible() && !isConfig)
            {
                // The control's current value is read after it has been filled, so a mixed
                // multi-mode control returning "***" gets the not-same message.
                string val = newctrl.GetPropValue();
                if (val.Equals("***"))
                {
                    tooltipLabel.Text = (m_parentPage.SwSessionInterface.getTranslatedString("cp_propvalue_not_same_in_all_config"));
                }
                else
                {
                    tooltipLabel.Text = (m_parentPage.SwSessionInterface.getTranslatedString("cp_apply_all_configurations"));
                }
            }
            else
            {
                if (isConfig)
                {
                    tooltipLabel.Text = (m_parentPage.SwSessionInterface.getTranslatedString("cp_apply_this_configuration"));
                }
                else
                {
                    tooltipLabel.Text = (m_parentPage.SwSessionInterface.getTranslatedString("cp_apply_custom_property"));
                }
            }
            panel.Children.Add(tooltipLabel);
            customPropCtrlToolTip.Content = panel;
            // Replaces any tooltip already on the control.
            newctrl.ToolTip = customPropCtrlToolTip;
        }
    }
}
