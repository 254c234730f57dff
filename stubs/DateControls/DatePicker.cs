// Stand-in for Microsoft.Samples.KMoore.WPFSamples.DateControls, a sample date-picker assembly
// that no registry serves. It is built on WPF's own System.Windows.Controls.DatePicker and holds
// only what swDatePicker.cs and wpfCPDateTimeCtrl.cs use.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Microsoft.Samples.KMoore.WPFSamples.DateControls
{
    public class DateSelectionChangedEventArgs : RoutedEventArgs
    {
        public DateSelectionChangedEventArgs(DateTime? newDate)
        {
            NewDate = newDate;
        }

        public DateTime? NewDate { get; private set; }
    }

    public class DatePicker : System.Windows.Controls.DatePicker
    {
        TextBox m_textBox;
        string m_text = string.Empty;
        bool m_showingStars;

        public DatePicker()
        {
            SelectedDateChanged += delegate { OnDateSelectionChanged(this, new DateSelectionChangedEventArgs(SelectedDate)); };
        }

        /// <summary>
        /// Turns a date into the text shown and text back into a date.
        /// </summary>
        public IValueConverter DateConverter { get; set; }

        /// <summary>
        /// While true the text box shows "***" and GetDateValue returns it.
        /// </summary>
        public bool ShowingStars
        {
            get { return m_showingStars; }
            set
            {
                if (m_showingStars == value)
                    return;
                m_showingStars = value;
                showText();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (m_textBox != null)
            {
                m_textBox.TextChanged += relayTextChanged;
                showText();
            }
        }

        /// <summary>
        /// Called whenever the text of the picker's text box changes.
        /// </summary>
        public virtual void relayTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when a date is picked or set; writes the date into the text through DateConverter.
        /// </summary>
        public virtual void OnDateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
        {
            m_text = e.NewDate.HasValue ? dateToText(e.NewDate.Value) : string.Empty;
            showText();
        }

        /// <summary>
        /// "***" while stars show, else the picked date in the current format, else the text typed.
        /// </summary>
        public string GetDateValue()
        {
            if (m_showingStars)
                return "***";
            if (SelectedDate.HasValue)
                return dateToText(SelectedDate.Value);
            return m_textBox != null ? m_textBox.Text : m_text;
        }

        /// <summary>
        /// Text that DateConverter reads as a date selects that date, shown in the current format;
        /// other text is shown as it is, with no date selected.
        /// </summary>
        public void setTextValue(string text)
        {
            DateTime? date = null;
            try
            {
                date = DateConverter.ConvertBack(text, typeof(DateTime), null, CultureInfo.CurrentCulture) as DateTime?;
            }
            catch (FormatException)
            {
            }
            SelectedDate = date;
            m_text = date.HasValue ? dateToText(date.Value) : text;
            showText();
        }

        string dateToText(DateTime date)
        {
            return (string)DateConverter.Convert(date, typeof(string), null, CultureInfo.CurrentCulture);
        }

        void showText()
        {
            if (m_textBox != null)
                m_textBox.Text = m_showingStars ? "***" : m_text;
        }
    }
}
