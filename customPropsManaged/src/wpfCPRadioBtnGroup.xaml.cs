/*
 * Builds a group of radio buttons for a property with a fixed set of choices and tracks the chosen
 * one as a 1-based index in m_ActiveBtn. Buttons are named "Radio1", "Radio2" and so on, and the
 * click handler recovers the index from that name. The base control maps an index to its label and
 * stored value. setActiveButton selects by stored value; for "***" it clears every button and sets
 * index 0, so GetPropValue returns the placeholder. After initialisation, check and uncheck
 * changes mark the sheet dirty and make it re-evaluate child control visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfCPRadioBtnGroup.xaml
    /// </summary>
    public partial class wpfCPRadioBtnGroup : wpfCPBaseCtrl
    {
        /// <summary>
        /// 1-based index of the checked button, or 0 after deSelectAll; it starts at 1 because the
        /// first button is checked on construction.
        /// </summary>
        int m_ActiveBtn = 1;
        int m_NumRadios = 1;
        wpfCPGroupBox m_GBox = null;

        public wpfCPRadioBtnGroup(CPRadioBtnGroup ctrlIn, wpfCPGroupBox pGBox)
        {
            m_BaseCtrl = ctrlIn;
            m_GBox = pGBox;
            // Links the base control back to this element before the buttons are built.
            ctrlIn.AssociatedWPFElem = this;
            InitializeComponent();

            m_NumRadios = ctrlIn.NumRadios;
            // Labels are read with indices 1 to NumRadios, the same indices getPropValue and
            // getLabel take elsewhere in this class.
            for (int i = 1; i <= ctrlIn.NumRadios; i++)
            {
                RadioButton rb = new RadioButton();
                rb.Name = "Radio" + i.ToString();
                rb.Content = ctrlIn.getLabel(i).Replace("_", "__");
                rb.Margin = new Thickness(0, 0, 0, 5);
                if (i == 1)
                {
                    // Set before the Checked handler is attached, so this default selection raises
                    // no handler.
                    rb.IsChecked = true;
                }
                rb.Click += new RoutedEventHandler(OnClick);
                rb.Checked += OnChecked;
                rb.Unchecked += OnUnChecked;

                GroupPanel.Children.Add(rb);
            }
        }
        public override string GetPropValue()
        {
            if (m_ActiveBtn == 0)
            {
                return "***"; // deSelectAll: the documents differ
            }
            return ((CPRadioBtnGroup)(m_BaseCtrl)).getPropValue(m_ActiveBtn);
        }

        public int getActiveButton() 
        {
            return m_ActiveBtn;
        }

        /// <summary>
        /// Builds buttons with no base control and no handlers; names is read from index 1 to num,
        /// so names[0] is never shown and the array needs at least num + 1 entries.
        /// </summary>
        public wpfCPRadioBtnGroup(int num, string[] names)
        {
            InitializeComponent();
            for (int i = 1; i <= num; i++)
            {
                RadioButton rb = new RadioButton();
                rb.Name = "Radio" + i.ToString();
                rb.Content = names[i].Replace("_","__");
                rb.Margin = new Thickness(0, 0, 0, 5);
                GroupPanel.Children.Add(rb);
            }
        }

        public override string getSelectedItem()
        {
            return ((CPRadioBtnGroup)(m_BaseCtrl)).getLabel(m_ActiveBtn);
        }

        private void OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                string senderStr = ((RadioButton)sender).Name;
                // Strips the prefix from the name, e.g. "Radio3" becomes "3" and so index 3.
                senderStr = senderStr.Replace("Radio", "");
                m_ActiveBtn = System.Convert.ToInt32(senderStr);
            }
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            // The layout check runs only when the clicked button has keyboard focus, while
            // postSelectionChange runs on every click.
            if (CPropsSheetPage != null && ((RadioButton)sender).IsFocused)
            {
                CPropsSheetPage.getActivePageLayout().checkIfLWAndReloadProps(this);
            }
            m_BaseCtrl.postSelectionChange();
        }

        // Use IsChecked and not IsSelected for determining if a radio button has been clicked.
        private void OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {

            if (!Inited)
            {
                return;
            }


            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                CPropsSheetPage.Dirty = true;
                CPropsSheetPage.TextBoxWithFocus = null;
                // A selection change raises OnUnChecked for the button losing the check and
                // OnChecked for the one gaining it, so this pass runs twice per change.
                CPropsSheetPage.processChildControlsVisibilty();
            }
        }
        private void OnUnChecked(object sender, System.Windows.RoutedEventArgs e)
        {

            if (!Inited)
            {
                return;
            }

            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                CPropsSheetPage.Dirty = true;
                CPropsSheetPage.TextBoxWithFocus = null;
                CPropsSheetPage.processChildControlsVisibilty();
            }
        }

        public int getActiveIndex()
        {
            return m_ActiveBtn;
        }

        public void setActiveButton(string strIn) 
        {
            // The placeholder clears all buttons and shows each document's value in a tooltip. Any
            // other string checks each button whose stored value equals it, so with duplicate
            // values the last match becomes active. A string that matches no value leaves the
            // previous selection as it was.
            if(strIn.Equals("***"))
            {
                deSelectAll();
                setupTooltip();
            }
            else
            {
                for (int i = 1; i <= m_NumRadios; i++)
                {
                    if (strIn.Equals(((CPRadioBtnGroup)(m_BaseCtrl)).getPropValue(i)))
                    {
                        m_ActiveBtn = i;
                        // Children[i] is taken as button i, the same offset setReadOnly uses when
                        // it skips Children[0].
                        RadioButton rb = (RadioButton)GroupPanel.Children[i];
                        if (rb != null)
                        {
                            rb.IsChecked = true;
                        }
                    }
                }
            }

            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                // Visibility is refreshed after either path, and skipped when there is no sheet.
                CPropsSheetPage.processChildControlsVisibilty();
            }
        }

        public void deSelectAll() 
        {
            // 0 matches no button, so GetPropValue gives "***" while everything is cleared.
            m_ActiveBtn = 0;
            // Unchecking each button raises OnUnChecked, so after initialisation this also marks
            // the sheet dirty.
            for (int i = 1; i <= m_NumRadios; i++) 
            {
                RadioButton rb = (RadioButton)GroupPanel.Children[i];
                if (rb != null)
                {
                    rb.IsChecked = false;
                }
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
                    pnl.Children.Add(txt);
                }
            }

            tt.Content = pnl;
            // The tooltip sits on the whole panel, so hovering over any button shows the
            // per-document values.
            GroupPanel.ToolTip = tt;
        }

        public void setCaption(string strIn)
        {
            RBLabel.Content = strIn;
        }

        public int getNumRadios() 
        {
            return m_NumRadios;
        }

        public void setReadOnly(string strIn)
        {
            // Only the buttons, Children[1] on, are disabled; the caption at Children[0] stays
            // enabled, so it does not look greyed out.
            if (strIn == "True")
            {
                for (int i = 1; i < GroupPanel.Children.Count; i++)
                    GroupPanel.Children[i].IsEnabled = false;
            }
            else if (strIn == "False")
            {
                for (int i = 1; i < GroupPanel.Children.Count; i++)
                    GroupPanel.Children[i].IsEnabled = true;
            }
        }

    }
}
