/*
 * Shows a check box model in WPF and keeps the two in step. The constructor links the model to
 * this view, and GetPropValue and setCheckState translate between the check state and the model's
 * checked and unchecked property values, with *** standing for documents that disagree. User
 * checks and unchecks mark the sheet dirty, re-run child visibility, reload properties when the
 * box has focus, and then let the group refresh dependent combo boxes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfCPCheckBoxCtrl.xaml
    /// </summary>
    public partial class wpfCPCheckBoxCtrl : wpfCPBaseCtrl
    {
        public wpfCPCheckBoxCtrl(CPControl ctrlbase)
        {
            // The cast throws if the model is not a CPCheckBox; the link back is set before the
            // XAML loads.
            this.m_BaseCtrl = (CPCheckBox) ctrlbase;
            ctrlbase.AssociatedWPFElem = this;
            InitializeComponent();
        }

        public override string GetPropValue()
        {
            if (CBCtrl.IsChecked == null)
            {
                return "***"; // Indeterminate: the documents differ
            }
            if (CBCtrl.IsChecked == true)
            {
                return ((CPCheckBox)m_BaseCtrl).PropValueChecked; // Checked
            }
            else
            {
                return ((CPCheckBox)m_BaseCtrl).PropValueUnchecked; // Unchecked
            }
        }

        public void setLabel(string strIn)
        {
            // WPF treats a single underscore in content as an access key marker, so each one is
            // doubled to show it literally.
            CBCtrl.Content = strIn.Replace("_", "__");
        }

        public void setCheckState(string strIn)
        {
            // *** switches the box to three-state and shows it indeterminate with a per-document
            // tooltip, then returns before child visibility is re-run.
            if (strIn.Equals("***"))
            {
                CBCtrl.IsThreeState = true;
                CBCtrl.IsChecked = null;
                setupTooltip();
                return;
            }
            // Any text other than the checked value, including unknown text, leaves the box
            // unchecked.
            if (strIn.Equals(((CPCheckBox)m_BaseCtrl).PropValueChecked))
            {
                CBCtrl.IsChecked = true;
            }
            else
            {
                CBCtrl.IsChecked = false;
            }
            
            // Get the wpfCPSheet
            wpfCustomPropsSheet wpfSheet = customPropsSheetCreator.getSheet();
            if (wpfSheet != null)
            {
                // Now check if this cbox can enable/disable gb's or controls
                wpfSheet.processChildControlsVisibilty();
            }
        }

        public void setCheck(bool yesNo) //!< Sets the checkbox to either Checked/Unchecked
        {
            CBCtrl.IsChecked = yesNo;
        }

        public bool? isChecked()  //!< Returns true if Checked, False if Unchecked, and Indeterminate (***) if ThreeState
        {               
            return CBCtrl.IsChecked;
        }

        public override string getSelectedItem()
        {
            return GetPropValue();
        }

        /// <summary>
        /// PropList is read with the same index as the document list, one value per document, so it
        /// needs at least as many entries; each line shows a name and a check box for that
        /// document's state.
        /// </summary>
        public void setupTooltip()
        {
            // if undefined, we have nothing to do
            if (PropList == null || PropList.Count == 0)
                return;

            ToolTip tip = new ToolTip();
            StackPanel panel = new StackPanel();

            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                if (sheet.DocsListBox != null)
                {
                    CPListBoxItemsList items = sheet.DocsListBox.ItemsList;

                    for (int i = 0; i < items.Count; i++)
                    {
                        TextBlock line = new TextBlock();
                        line.Text = items[i] + "::";

                        CheckBox cbx = new CheckBox();
                        if (PropList[i].Equals(((CPCheckBox)m_BaseCtrl).PropValueChecked))
                        {
                            cbx.IsChecked = true;
                        }
                        else
                        {
                            cbx.IsChecked = false;
                        }

                        line.Inlines.Add(cbx);

                        panel.Children.Add(line);
                    }
                }
            }
            tip.Content = panel;
            CBCtrl.ToolTip = tip;       
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Nothing is done until Inited is true, so check changes made before then neither mark
            // the sheet dirty nor cascade.
            if (!Inited)
                return;

            // Leaving the mixed state turns three-state off, so later clicks only toggle between
            // checked and unchecked.
            if (CBCtrl.IsThreeState == true)
            {
                CBCtrl.IsThreeState = false;
            }

            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                sheet.Dirty = true;
                sheet.TextBoxWithFocus = null; // to avoid echo
                sheet.processChildControlsVisibilty();

                // Properties are reloaded only when the box has focus, so check changes made in
                // code without focus skip the reload.
                if (CBCtrl.IsFocused)
                    sheet.getActivePageLayout().checkIfLWAndReloadProps(this);
            }

            m_BaseCtrl.postSelectionChange();
        }

        private void OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (!Inited)
                return;

            if (CBCtrl.IsThreeState == true)
            {
                CBCtrl.IsThreeState = false;
            }

            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                sheet.Dirty = true;
                sheet.TextBoxWithFocus = null; // to avoid echo
                sheet.processChildControlsVisibilty();

                if (CBCtrl.IsFocused)
                    sheet.getActivePageLayout().checkIfLWAndReloadProps(this);                
            }

            m_BaseCtrl.postSelectionChange();
        }

        /// <summary>
        /// Any text other than True or False leaves the enabled state as it is.
        /// </summary>
        public void setReadOnly(string strIn)
        {
            if (strIn == "True") CBCtrl.IsEnabled = false;
            else if (strIn == "False") CBCtrl.IsEnabled = true;
            return;
        }
    }
}
