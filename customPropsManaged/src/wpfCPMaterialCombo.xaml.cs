/*
 * Provides a labelled text box with a drop-down button for a material property. Pressing the
 * button asks the sheet's session interface to open a material popup just below the button, in
 * screen coordinates. Focusing the text box or pressing the button clears the sheet's tracked text
 * box. On load it reads the current user's theme settings from the registry and applies the
 * matching colour to the button's chrome. setLabelAndValue fills the label and text and adds a
 * per-document tooltip for the "***" placeholder; GetPropValue returns whatever text the box
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.Windows.Themes;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfCPMaterialCombo.xaml
    /// </summary>
    public partial class wpfCPMaterialCombo : wpfCPBaseCtrl
    {
        private string m_unresolvedValue;
        private List<string> m_unresolvedPropVals;

        public wpfCPMaterialCombo(CPControl ctrl)
        {
            // The cast requires the passed control to be a CPTextBox; any other CPControl throws
            // InvalidCastException here.
            m_BaseCtrl = (CPTextBox)ctrl;
            this.InitializeComponent();
            // The chrome lookup waits for Loaded, when the button's template parts can be found by
            // name.
            this.Loaded += new RoutedEventHandler(onLoaded);
            // A preview handler runs on the press, before the button handles the click itself.
            DropDownBtn.PreviewMouseLeftButtonDown += OnPreviewMouseLButtonDown;
            TBCtrl.GotFocus += new RoutedEventHandler(OnGotFocus);
        }
        public override string GetPropValue()
        {
            return TBCtrl.Text;
        }

        public string UnresolvedPropValue
        {
            get { return m_unresolvedValue; }
            set { m_unresolvedValue = value; }
        }
        public List<string> UnresolvedPropList
        {
            get { return m_unresolvedPropVals; }
            set { m_unresolvedPropVals = value; }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            //  need to clear selection...
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            // With no sheet nothing happens; otherwise the sheet stops tracking any text box as
            // focused whenever this box gains focus.
            if (CPropsSheetPage != null)
            {
                CPropsSheetPage.TextBoxWithFocus = null;
            }
        }

        public void setLabelAndValue(String label, String valStr)
        {
            // Doubles underscores so they show literally instead of marking an access key, e.g.
            // "my_mat" displays as "my_mat" rather than "mymat".
            TBLabel.Content = label.Replace("_","__");
            TBCtrl.Text = valStr;
            // Both branches left-align the text; only the placeholder also gets the per-document
            // tooltip.
            if (TBCtrl.Text.Equals("***"))
            {
                TBCtrl.TextAlignment = TextAlignment.Left;
                setupTooltip();
            }
            else
            {
                TBCtrl.TextAlignment = TextAlignment.Left;
            }
        }
        private void OnPreviewMouseLButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Point 20 device-independent units below the button's top-left corner, so the popup
            // opens under the button; PointToScreen converts it to screen coordinates, and the int
            // casts drop any fraction.
            Point screenPoint = new Point();
            screenPoint.X = 0;
            screenPoint.Y = 20;
            Point popupPoint = DropDownBtn.PointToScreen(screenPoint);

            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                CPropsSheetPage.TextBoxWithFocus = null;
                CPropsSheetPage.SwSessionInterface.showMaterialPopup((int)popupPoint.X, (int)popupPoint.Y);
            }
        }
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            ThemeColor tmColor = ThemeColor.NormalColor;
            try
            {
                // Any failure in this block, such as a missing key or value, is swallowed by the
                // empty catch and leaves NormalColor in place.
                RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\ThemeManager");
                if (regKey.GetValue("ThemeActive").ToString() == "1")
                {
                    object colorName = regKey.GetValue("ColorName");
                    if (colorName != null)
                    {
                        // Only the exact names "HomeStead" and "Metallic" change the colour; any
                        // other name keeps NormalColor.
                        if (colorName.ToString() == "HomeStead")
                            tmColor = ThemeColor.Homestead;
                        else if (colorName.ToString() == "Metallic")
                            tmColor = ThemeColor.Metallic;
                    }
                }
                regKey.Close();
            }
            catch(Exception)
            {

            }

            // Looks up the template part named "Chrome". If the part is missing the theme is left
            // alone; if it exists but is not a ScrollChrome, the cast throws.
            ScrollChrome chrome = (ScrollChrome)(DropDownBtn.Template.FindName("Chrome", DropDownBtn));
            if (chrome != null)
            {
                chrome.ThemeColor = tmColor;
            }
        }

        public void setupTooltip()
        {
            if (PropList == null || PropList.Count == 0)
            {
                return;
            }
            ToolTip tt = new ToolTip();
            StackPanel pnl = new StackPanel();
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null && CPropsSheetPage.DocsListBox != null)
            {
                CPListBoxItemsList listItems = CPropsSheetPage.DocsListBox.ItemsList;
                for (int i = 0; i < listItems.Count; i++)
                {
                    TextBlock txt = new TextBlock();
                    txt.Text = listItems[i] + "::" + PropList[i];
                    // Left alignment keeps every document line flush inside the tooltip's stack
                    // panel.
                    txt.HorizontalAlignment = HorizontalAlignment.Left;
                    pnl.Children.Add(txt);
                }
            }

            tt.Content = pnl;
            TBCtrl.ToolTip = tt;
        }

        public void setReadOnly(string strIn)
        {
            // Only the exact strings "True" and "False" act. "True" also disables the box and the
            // drop-down button, while "False" only clears IsReadOnly and leaves IsEnabled as it
            // is.
            if (strIn == "True")
            {
                this.TBCtrl.IsReadOnly = true;
                this.TBCtrl.IsEnabled = false;
                this.DropDownBtn.IsEnabled = false;
            }
            else if (strIn == "False")
            {
                this.TBCtrl.IsReadOnly = false;
            }
        }
    }
}
