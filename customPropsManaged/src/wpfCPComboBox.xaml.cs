using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfCPComboBox.xaml
    /// </summary>
    public partial class wpfCPComboBox : wpfCPBaseCtrl
    {
        public CPComboItemsList m_itemsList; // Used when the control is a combobox. We use the ObservableCollection<T>
                                             //  so that we don't need to explicitly call Combobox.ItemsSource = ... which
                                             //  would lead to expensive combobox event callbacks (i.e. for eg: clearing
                                             //  the list and or recreating it at runtime.

        public wpfCPComboBox(CPComboBox ctrl)
        {
            // Keeps a back reference so selection changes can reach the model control and its
            // parent group.
            m_BaseCtrl = (CPControl)ctrl;

            InitializeComponent();

            ctrl.AssociatedWPFElem = this;
            setLabel(ctrl.Label);                      
            if (ctrl.Editable)
                CBCtrl.IsEditable = true;
            
            System.Windows.Data.ObjectDataProvider odp = this.Resources["ItemsCollection"] as System.Windows.Data.ObjectDataProvider;
            if (odp != null)
            {
                // The list comes from the XAML ObjectDataProvider, so items added here reach the
                // ComboBox through binding.
                ItemsList = (CPComboItemsList)odp.Data;
            }

            if (ItemsList == null)
                return; // can't do anything without list

            // Yes/No lists are fixed; other modes copy the model's items once at construction.
            if (ctrl.CBMode == ControlModeComboBox_e.YesNo)
            {
                // we'll use the default list for Yes/no
                m_itemsList.Add("No");
                m_itemsList.Add("Yes");
            }
            else
            {
                CPComboItemsList myItemsList = ctrl.getItemsList();
                foreach (var item in myItemsList) // populate the ItemsList (Collection) and let binding handle the rest later.
                {
                    m_itemsList.Add(item);
                }
            }

            // Setup event callbacks
            CBCtrl.SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);
            // Handlers are attached after the list is filled, so loading items does not fire them.
            CBCtrl.GotFocus += new RoutedEventHandler(OnGotFocus);
                       
        }                

        void onLoaded(object sender, RoutedEventArgs e)
        {
            // When CBCtrl.isEditable some (wierd) combobox behavior is fixed with this
            if (CBCtrl.IsEditable)
            {
                // This runs on every Loaded event, so a control loaded more than once adds the
                // handler again.
                CBCtrl.PreviewTextInput += new TextCompositionEventHandler(OnTextInput);

                // Registered on the edit box only now, after the ComboBox has copied its text into it.
                CBCtrl.ApplyTemplate();
                TextBox editBox = CBCtrl.Template.FindName("PART_EditableTextBox", CBCtrl) as TextBox;
                if (editBox != null)
                {
                    editBox.TextChanged -= OnEditableComboBoxTextChanged;
                    editBox.TextChanged += OnEditableComboBoxTextChanged;
                }
            }
        }

        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // We are here only if cbox is editable

            if (!Inited)
                return;

            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                sheet.Dirty = true;
                sheet.TextBoxWithFocus = null; // to avoid echo

                // No reload while the dropdown is open, to avoid reloading on each keystroke
                // during picking.
                if (!CBCtrl.IsDropDownOpen)
                    sheet.getActivePageLayout().checkIfLWAndReloadProps(this);
            }
        }

        private void OnEditableComboBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Inited)
                return;

            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                sheet.Dirty = true;
                sheet.TextBoxWithFocus = null; // to avoid echo

                if (!CBCtrl.IsDropDownOpen)
                    sheet.getActivePageLayout().checkIfLWAndReloadProps(this);
            }
        }

        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

            if (!Inited)
                return;

            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                sheet.Dirty = true;
                sheet.TextBoxWithFocus = null; // to avoid echo

                // font change due to editable content not applied here to
                // avoid spurious behaviour.
                if ((!CBCtrl.IsEditable) || (CBCtrl.IsEditable && CBCtrl.IsDropDownOpen))
                    sheet.getActivePageLayout().checkIfLWAndReloadProps(this);
            }

            // Update Child ComboBoxes with the new list of children items.
            m_BaseCtrl.postSelectionChange();
        }

        public void clearItems()
        {
            m_itemsList.Clear();
        }

        public void AddItem(string itemStr)
        {
            m_itemsList.Add(itemStr);
        }

        void OnGotFocus(object sender, RoutedEventArgs e)
        {
            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            if (sheet != null)
            {
                sheet.Dirty = true;
                sheet.TextBoxWithFocus = null; // to avoid echo
            }
        }

        /// <summary>
        /// Order matters: the selected value first, then the typed text if the box is editable,
        /// else an empty string.
        /// </summary>
        public override string GetPropValue()
        {
            if (CBCtrl.SelectedValue != null)
                return CBCtrl.SelectedValue.ToString();
            else if (CBCtrl.IsEditable)
                return CBCtrl.Text; // text that's typed
            else
                return "";
        }

        public CPComboItemsList ItemsList
        {
            get { return m_itemsList; }
            set { m_itemsList = value; }
        }
        
        public void setLabel(string strIn)
        {
            CBLabel.Content = strIn.Replace("_", "__");
        }

        public override string getSelectedItem()
        {
            // With SelectedIndex -1 there is no item, so returning early avoids calling ToString
            // on null.
            if (CBCtrl.SelectedIndex != -1)
                return CBCtrl.SelectedItem.ToString();
            else
                return string.Empty;
        }

        public void SetSelectedIndex(int indexIn)
        {
            // A negative index is not rejected here and is passed on to SelectedIndex.
            if (indexIn >= CBCtrl.Items.Count)
                return;

            CBCtrl.SelectedIndex = indexIn;
        }

        public void setValueToStr(string strIn) //!< @brief	set the selected value of the combobox to specified string.
        {
            // Line breaks are stripped from both sides, so multi-line values still match list
            // items.
            string strInWithNoCR = strIn.Replace("\r", string.Empty);
            strInWithNoCR = strInWithNoCR.Replace("\n", string.Empty);

            for (int i = 0, iMax = CBCtrl.Items.Count; i < iMax; i++)
            {
                Object myObj = CBCtrl.Items[i];
                string myStr = myObj.ToString();
                myStr = myStr.Replace("\r", string.Empty);
                myStr = myStr.Replace("\n", string.Empty);

                if (myObj != null && myStr.ToString().Equals(strInWithNoCR))
                {
                    CBCtrl.SelectedIndex = i;
                    return;
                }
            }
            // item not found in list
            if (CBCtrl.IsEditable)
            {
                // An editable box keeps text that is not in the list; a non-editable box only
                // clears the selection when the input is empty.
                CBCtrl.Text = (strIn); // text containing will be displayed with font normal            
                CBCtrl.SelectedIndex = -1; // none will be selected in dropdown list
            }
            else
            {
                if (strIn.Equals(string.Empty)) // if input is empty
                    CBCtrl.SelectedIndex = -1; // none will be selected in dropdown list
            }
        }

        public void showStars()
        {
            // "***" is added only once; it is selected as the last item.
            if (ItemsList.Contains("***") == false)
                ItemsList.Add("***");
            CBCtrl.SelectedIndex = ItemsList.Count - 1;
            setupTooltip();
        }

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
                // Destops has not been considered here, we only take all 
                //  other open documents into account.

                if (sheet.DocsListBox != null)
                {
                    // Get the list of filenames that we're handling.
                    CPListBoxItemsList items = sheet.DocsListBox.ItemsList;

                    for (int i = 0; i < items.Count; i++)
                    {
                        TextBlock line = new TextBlock();
                        // Pairs document i with PropList[i]; both lists must be the same length.
                        line.Text = items[i] + "::" + PropList[i];
                        panel.Children.Add(line);
                    }
                }
            }
            tip.Content = panel; 
            CBCtrl.ToolTip = tip;
        }

        public void setReadOnly(string strIn)
        {
            if (strIn == "True") CBCtrl.IsEnabled = false;
            else if (strIn == "False") CBCtrl.IsEnabled = true;
            return;
        }
    }
}
