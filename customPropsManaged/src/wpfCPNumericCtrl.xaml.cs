/*
 * Edits a decimal property with a text box, up and down buttons, and a proxy box that shows the
 * "***" placeholder in place of the text box. The Value dependency property holds the number; its
 * change callback rewrites the text box and raises a bubbling ValueChanged routed event.
 * validateAndUpdate parses typed text and checks it against plus or minus 100,000,000, falling
 * back to the last good Value. After initialisation, text edits mark the sheet dirty and ask the
 * active page layout to check and reload properties. During a button step m_bBlockLWDialog
 * suppresses those per-edit checks, and a single check runs afterwards only if the value moved.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfCPNumericCtrl.xaml
    /// </summary>
    public partial class wpfCPNumericCtrl : wpfCPBaseCtrl
    {

        /// <summary>
        /// True while the proxy box stands in for the text box; GetPropValue and the step buttons
        /// then take their input from the proxy.
        /// </summary>
        private bool m_proxyVisible = false;
        /// <summary>
        /// Set only for the span of an up or down step, so the text writes that step causes do not
        /// each start a layout check.
        /// </summary>
        private bool m_bBlockLWDialog = false;

        public wpfCPNumericCtrl(CPControl ctrlbase)
        {
            m_BaseCtrl = ctrlbase;
            InitializeComponent();
            // Writes the default 0 into the text box before the change handlers are attached, so
            // this first write raises none of them.
            UpdateTextBlock();
            TBCtrl.GotFocus += new RoutedEventHandler(OnGotFocus);
            TBCtrl.TextChanged += new TextChangedEventHandler(onTextChanged);
            ProxyBox.TextChanged += new TextChangedEventHandler(onTextChanged);
        }


        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            //  need to clear selection...
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                CPropsSheetPage.TextBoxWithFocus = null;
            }
        }

        private void onTextChanged(object sender, TextChangedEventArgs e)
        {
            // Before Inited is set, changes neither mark the sheet dirty nor start the layout
            // check.
            if (!Inited)
            {
                return;
            }

            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                CPropsSheetPage.Dirty = true;
            }

            if (!m_bBlockLWDialog && CPropsSheetPage != null)
            {
                CPropsSheetPage.getActivePageLayout().checkIfLWAndReloadProps(this);
            }

        }
        public override string GetPropValue()
        {
            // If the user typed into the proxy box, that text is copied over before parsing; a
            // value left as "***" is returned as it is, so each document keeps its own number.
            if (m_proxyVisible)
            {
                if (ProxyBox.Text.Equals("***"))
                {
                    return "***";
                }
                TBCtrl.Text = ProxyBox.Text;
            }
            // validateAndUpdate can reject the text and restore the previous Value, so the
            // returned string may differ from what was typed, e.g. "abc" returns the last valid
            // number.
            validateAndUpdate();
            return Value.ToString();
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Static Value Property 
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register(
            "Value",                            // Name of the property
            typeof(decimal),                    // The type of the value in this case decimal
            typeof(wpfCPNumericCtrl),        // The type of the class that owns this dependency
            new FrameworkPropertyMetadata(decimal.Zero, new PropertyChangedCallback(OnValueChanged)));

        // Static Value Changed Callback
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // WPF calls this only when the new value differs from the old one, so setting the same
            // number again neither rewrites the text nor raises ValueChanged.
            wpfCPNumericCtrl wpf = (wpfCPNumericCtrl)obj;

            wpf.UpdateTextBlock();

            // Now raise our custom ValueChanged event
            RoutedPropertyChangedEventArgs<decimal> e = new RoutedPropertyChangedEventArgs<decimal>((decimal)args.OldValue, (decimal)args.NewValue, wpfCPNumericCtrl.ValueChangedEvent);
            wpf.OnValueChanged(e);
        }

        /// <summary>
        /// Bubbling lets handlers on containing elements hear value changes from any numeric
        /// control inside them.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(wpfCPNumericCtrl));


        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<decimal> args)
        {
            // Raise the event
            RaiseEvent(args);
        }

        /// <summary>
        /// Both parsing and the step buttons check against these bounds.
        /// </summary>
        private static readonly decimal MinValue = new decimal(-100000000);
        private static readonly decimal MaxValue = new decimal(100000000);
        private static readonly decimal _initialVal = new decimal(0);

        private void upButton_Click(System.Object sender, System.EventArgs e)
        {
            decimal oldVal = Value;
            // Blocks the layout check for the text writes below; the flag is cleared before the
            // single check that follows the step.
            m_bBlockLWDialog = true;
            if (m_proxyVisible)
            {
                // A proxy still showing "***" is not copied, so the step starts from the current
                // Value; the proxy is hidden either way.
                if (!ProxyBox.Text.Equals("***"))
                {
                    TBCtrl.Text = ProxyBox.Text;
                }
                hideProxy();
            }
            validateAndUpdate();
            // The step happens only while it stays within MaxValue, so at 99999999.5 or
            // 100000000 the value stays put.
            if (Value + 1 <= MaxValue)
            {
                Value++;
            }
            m_bBlockLWDialog = false;
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage == null)
            {
                return;
            }
            // The layout check runs only when the step really moved the value; at the maximum it
            // is skipped.
            if (Value != oldVal)
            {
                CPropsSheetPage.getActivePageLayout().checkIfLWAndReloadProps(this);
            }
            CPropsSheetPage.TextBoxWithFocus = null;
        }

        private void downButton_Click(System.Object sender, System.EventArgs e)
        {
            decimal oldVal = Value;
            m_bBlockLWDialog = true;
            if (m_proxyVisible)
            {
                if (!ProxyBox.Text.Equals("***"))
                {
                    TBCtrl.Text = ProxyBox.Text;
                }
                hideProxy();
            }
            validateAndUpdate();
            // Mirrors the up button: at -99999999.5 or -100000000 nothing changes.
            if (Value - 1 >= MinValue)
            {
                Value--;
            }
            m_bBlockLWDialog = false;
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage == null)
            {
                return;
            }
            // Same rule as the up button: no check when the value stayed at the minimum.
            if(Value != oldVal)
            {
                CPropsSheetPage.getActivePageLayout().checkIfLWAndReloadProps(this);
            }
            CPropsSheetPage.TextBoxWithFocus = null;
        }

        private void UpdateTextBlock()
        {
            TBCtrl.Text = Value.ToString();
        }

        public void validateAndUpdate()
        {
            decimal val = default(decimal);

            try
            {
                // An empty numeric control is treated as 0.
                if (TBCtrl.Text.Equals(string.Empty))  // change this to be 0, default value
                {
                    TBCtrl.Text = "0";
                }
                // Parses with the current culture's number format; unparsable text or values
                // outside the bounds, such as "200000000", are dropped by rewriting the box from
                // Value.
                bool conversionOk = Decimal.TryParse(TBCtrl.Text, out val);
                if (!conversionOk || val < MinValue || val > MaxValue)
                {
                    UpdateTextBlock();
                    return;
                }
                else
                {
                    // Setting a different Value already refreshes the text through the change
                    // callback. The call after this branch covers an equal value and normalises
                    // the text, e.g. "007" with Value 7 becomes "7", and an emptied box becomes
                    // "0".
                    Value = val;
                }
                UpdateTextBlock();
            }
            catch (Exception)
            {
                UpdateTextBlock();
            }
        }

        private void onLostFocus(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Inited)
            {
                return;
            }
            validateAndUpdate();
        }

        public void setLabel(string strIn)
        {
           // Doubles underscores so they display literally instead of acting as an access-key
           // marker.
           NCLabel.Content = strIn.Replace("_","__");
        }

        private void onLoaded(System.Object sender, System.Windows.RoutedEventArgs e)
        { }

        public void showStars()
        {
            // Swaps in the proxy showing "***" and attaches the per-document tooltip to it.
            showProxy();
            setupTooltip();
        }

        public void setupTooltip()
        {
            if (PropList == null || PropList.Count == 0)
            {
                return;
            }
            // setup the tooltip so we can show the resolved property value for this property (if the value is unresolved, that is)
            ToolTip tt = new ToolTip();
            StackPanel pnl = new StackPanel();
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null && CPropsSheetPage.DocsListBox != null )
            {

                CPListBoxItemsList listItems = CPropsSheetPage.DocsListBox.ItemsList;
                for (int i = 0; i < listItems.Count; i++)
                {
                    TextBlock txt = new TextBlock();
                    txt.Text = listItems[i] + "::" + PropList[i];
                    pnl.Children.Add(txt);
                }
            }

            tt.Content = pnl;
            ProxyBox.ToolTip = tt;
        }

        public void setFromStringValue(string strIn)
        {
            // Empty or unparsable strings leave Value unchanged; unlike validateAndUpdate there is
            // no range check here, so any decimal is accepted.
            if (!strIn.Equals(string.Empty))
            {
                decimal val = default(decimal);
                if (decimal.TryParse(strIn, out val))
                {
                    Value = val;
                }
            }
        }

        public void showProxy()
        {
            // Only the text box is hidden here; the up and down buttons keep their current
            // visibility, while hideProxy sets them visible.
            TBCtrl.Visibility = Visibility.Hidden;
            ProxyBox.Text = "***";
            ProxyBox.Visibility = Visibility.Visible;
            m_proxyVisible = true;
        }

        public void hideProxy()
        {
            TBCtrl.Visibility = Visibility.Visible;
            upButton.Visibility = Visibility.Visible;
            downButton.Visibility = Visibility.Visible;
            ProxyBox.Visibility = Visibility.Hidden;
            m_proxyVisible = false;
        }

        public void setReadOnly(string strIn)
        {
            // Only the exact strings "True" and "False" change anything; each sets the label, box
            // and both buttons together.
            if (strIn == "True")
            {
                this.NCLabel.IsEnabled = false;
                this.TBCtrl.IsEnabled = false;
                this.upButton.IsEnabled = false;
                this.downButton.IsEnabled = false;
            }
            else if (strIn == "False")
            {
                this.NCLabel.IsEnabled = true;
                this.TBCtrl.IsEnabled = true;
                this.upButton.IsEnabled = true;
                this.downButton.IsEnabled = true;
            }
        }
    }
}
