/*
 * Shows a read-only label and value pair for one property and gives both text blocks the same
 * tooltip. setLabelAndValue fills the two texts, keeps the value for GetPropValue and then picks a
 * tooltip. For the "***" placeholder the tooltip has one line per document in the sheet's
 * documents list box, paired by index with PropList. For any other value it is a single line
 * repeating label and value, built only when the sheet is not in multi mode. Nothing in this class
 * reads the unresolved value and list properties; they only store what callers set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace customPropsManaged
{
	/// <summary>
	/// Interaction logic for wpfCPLabelCtrl.xaml
	/// </summary>
	public partial class wpfCPLabelCtrl : wpfCPBaseCtrl
	{
        private string m_ValueStr;
        private string m_unresolvedValue;
        private List<string> m_unresolvedPropVals;

        public wpfCPLabelCtrl(CPControl ctrlBase)
        {
            m_BaseCtrl = ctrlBase;
            InitializeComponent();
        }

        public override string GetPropValue()
        {
            // Returns the string last passed to setLabelAndValue, so it is null before the first
            // call.
            return m_ValueStr;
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

        public void setLabelAndValue(string labelStr, string valStr)
        {
            LCLabel.Text = labelStr;
            LCText.Text = valStr;
            m_ValueStr = valStr;

            // Exact, case-sensitive match on the placeholder; any other value, including an empty
            // string, takes the single-line path.
            if (valStr.Equals("***"))
            {
                setupTooltip();
            }
            else
            {
                setupTooltipSingle();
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
                    // Each line is the document name, "::", then that document's value at the same
                    // index, e.g. "A1::10".
                    txt.Text = listItems[i] + "::" + PropList[i];
                    pnl.Children.Add(txt);
                }
            }

            tt.Content = pnl;
            LCLabel.ToolTip = tt;
            LCText.ToolTip = tt;
        }

        public void setupTooltipSingle()
        {
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            // With no sheet, or in multi mode, no tooltip is assigned, so any tooltip already on
            // the label and text stays.
            if (CPropsSheetPage == null || CPropsSheetPage.isMultiMode())
            {
                return;
            }

            ToolTip tt = new ToolTip();
            StackPanel pnl = new StackPanel();

            TextBlock txt = new TextBlock();
            txt.Text = LCLabel.Text + " "+ LCText.Text;
            pnl.Children.Add(txt);

            tt.Content = pnl;

            LCLabel.ToolTip = tt;
            LCText.ToolTip = tt;
        }
    }
}
