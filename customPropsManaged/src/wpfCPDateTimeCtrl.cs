/*
 * Shows and edits a date-valued custom property. A value converter turns a DateTime into
 * short-date text in the current thread's culture and parses text back. A wrapper control hosts a
 * date picker that uses this converter. Once Inited is set, the wrapper marks the shared property
 * sheet dirty on typing or focus. It clears the picker's star display on typing or clicking, and
 * can attach a tooltip that pairs each listed document with its value.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading;
using System.Globalization;

namespace customPropsManaged
{
    /// <summary>
    ///  Added For Bug 1423088
    /// </summary>
    public sealed class swDateTimeValueConverter : IValueConverter
    {
        /// <summary>
        /// Formats a DateTime with the culture's short date pattern. A null or non-DateTime value
        /// gives an empty string instead of an error.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The culture passed in by the binding is discarded and replaced by the current
            // thread's culture, so the shown date follows the thread's regional settings whatever
            // language the binding carries.
            culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            DateTimeFormatInfo dateTimeInfo = culture.DateTimeFormat;
            if (dateTimeInfo == null)
            {
                throw new ArgumentNullException("culture.DateTimeFormat");
            }
            // With en-US, whose short date pattern is M/d/yyyy, month 3, day 5 and year 2020
            // format as "3/5/2020".
            if ((value != null) && (value is DateTime))
                return ((DateTime)value).ToString(dateTimeInfo.ShortDatePattern, dateTimeInfo);
            return String.Empty;
        }

        /// <summary>
        /// Parses the text back with the thread culture's date format, so the text shown by Convert
        /// reads back under the same rules.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            // DateTime.Parse throws FormatException for text it cannot read in that culture. A
            // null or non-string value returns null.
            if ((value != null) && (value is string))
                return DateTime.Parse((string)value, culture.DateTimeFormat);
            return null;
        }
    }
    /// <summary>
    /// Added for Bug 1423088 Ends
    /// </summary>
    public partial class wpfCPDateTimeCtrl : wpfCPBaseCtrl
    {
        /// <summary>
        /// InitializeComponent creates datePicker, so it must run before the picker's container
        /// link, converter and event handlers are set up below.
        /// </summary>
        public wpfCPDateTimeCtrl(CPControl ctrl)
        {
            m_BaseCtrl = ctrl;
            InitializeComponent();
            datePicker.m_container = this;
            //Added for Bug 1423088
            datePicker.DateConverter = new swDateTimeValueConverter();
            // Both handlers sit on the inner picker, so only focus and text input that reach the
            // picker mark the sheet.
            this.datePicker.GotFocus += new RoutedEventHandler(OnGotFocus);
            this.datePicker.PreviewTextInput += new TextCompositionEventHandler(OnTextInput);
        }

        /// <summary>
        /// Typing replaces any "***" mixed-value display and marks the sheet dirty. Before Inited
        /// is set (the group box sets it after adding the control), text input is ignored.
        /// </summary>
        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Inited)
            {
                return;
            }
            this.datePicker.ShowingStars = false;
            wpfCustomPropsSheet ps = customPropsSheetCreator.getSheet();
            if (ps != null)
            {
                ps.Dirty = true;
            }
        }

        /// <summary>
        /// Clears the sheet's remembered text box even before Inited is set. Marking the sheet
        /// dirty and refocusing the hosted window happen only after initialisation.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            wpfCustomPropsSheet ps = customPropsSheetCreator.getSheet();
            if (ps != null)
            {
                ps.TextBoxWithFocus = null;
            }
            if (!Inited)
            {
                return;
            }
            if (ps != null)
            {
                ps.Dirty = true;
                //Bug 1185393 - 10-23-2015 - Refresh focus on child window of PM.
                ps.SwSessionInterface.setFocusOnHostedWnd();
            }
        }

        /// <summary>
        /// As a preview (tunnelling) handler, this runs before the picker sees the click. It clears
        /// the star display regardless of Inited and refocuses the hosted window.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(
                    MouseButtonEventArgs e)
        {
            this.datePicker.ShowingStars = false;
            //Bug 1185393 - 10-23-2015 - Refresh focus on child window of PM.
            wpfCustomPropsSheet ps = customPropsSheetCreator.getSheet();
            if (ps != null)
            {
                ps.SwSessionInterface.setFocusOnHostedWnd();
            }
        }


        /// <summary>
        /// Used to extract Value from the control
        /// </summary> 
        public override string GetPropValue()
        {
            string strRetVal = datePicker.GetDateValue();
            return strRetVal;
        }

        /// <summary>
        /// WPF labels treat a single underscore as an access-key marker, so each one is doubled to
        /// show it literally. For example, "Part_No" becomes "Part__No", which displays as
        /// "Part_No".
        /// </summary>
        public void setLabel(string strIn)
        {
            DPLabel.Content = strIn.Replace("_", "__");
        }

        public void setValue(string strIn)
        {
            datePicker.setTextValue(strIn);
        }


        /// <summary>
        /// Switches the picker to the star display and attaches the tooltip listing the differing
        /// values held in PropList.
        /// </summary>
        public void showStars()
        {
            datePicker.ShowingStars = true;
            showProxy();
            setupTooltip();
        }

        /// <summary>
        /// Does nothing when PropList is null or empty. Entry i of PropList is paired with entry i
        /// of the sheet's document list, so PropList needs at least as many entries as that list.
        /// </summary>
        public void setupTooltip()
        {
            if (PropList == null || PropList.Count == 0)
            {
                return;
            }

            //Bug 1159781 - 25-09-15 - Cofigurtions not populating in tool tip for custom prop control.
            ToolTip propListTooltip = new ToolTip();
            StackPanel panel = new StackPanel();
            wpfCustomPropsSheet ps = customPropsSheetCreator.getSheet();
            if (ps != null)
            {
                if (ps.DocsListBox != null)
                {
                    CPListBoxItemsList lbLst = ps.DocsListBox.ItemsList;
                    for (int i = 0; i < lbLst.Count; i++)
                    {
                        TextBlock disableInfoTooltipLbl = new TextBlock();
                        disableInfoTooltipLbl.Text = lbLst[i] + "::" + PropList[i];
                        panel.Children.Add(disableInfoTooltipLbl);
                    }
                }
            }
            propListTooltip.Content = panel;
            this.datePicker.ToolTip = propListTooltip;
        }
        public void showProxy()
        {
            datePicker.ShowingStars = true;
        }

        public void hideProxy()
        {
            datePicker.ShowingStars = false;
        }

        /// <summary>
        /// Only the exact strings "True" and "False" change the picker. "False" re-enables it, and
        /// any other string leaves its enabled state unchanged.
        /// </summary>
        public void setReadOnly(string strIn)
        {
            if (strIn == "True")
            {
                this.datePicker.IsEnabled = false;
            }
            else if (strIn == "False")
            {
                this.datePicker.IsEnabled = true;
            }

        }

    }
}
