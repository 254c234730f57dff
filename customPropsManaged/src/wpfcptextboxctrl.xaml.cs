using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using Microsoft.Win32;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfTextBoxCtrl.xaml
    /// </summary>
    public partial class wpfCPTextBoxCtrl : wpfCPBaseCtrl
    {
        /// <summary>
        /// Maps each generated TextBlock name to the unresolved text it stands for, so getFullText
        /// can rebuild the unresolved string.
        /// </summary>
        Dictionary<string, string> TextBlockName2DimValMap = null;
        public wpfCPTextBoxCtrl(CPControl ctrlBase)
        {
            m_BaseCtrl = ctrlBase;
            InitializeComponent();

            TextBlockName2DimValMap = new Dictionary<string, string>();

            TBRich.TextChanged += new TextChangedEventHandler(onTextChanged);
            TBRich.PreviewMouseDown += OnPreviewMouseDown;
            TBRich.LostFocus += new RoutedEventHandler(onLostFocus);
        }
        /// <summary>
        /// Clears the sheet's focus reference only when it still points at this box, so focus
        /// already taken by another box is kept.
        /// </summary>
        void onLostFocus(object sender, RoutedEventArgs e)
        {
            if (!Inited) return;
            wpfCustomPropsSheet pSheet = customPropsSheetCreator.getSheet();
            if (pSheet != null)
            {
                if (pSheet.TextBoxWithFocus != null)
                {
                    if(pSheet.TextBoxWithFocus.TBRich==sender)
                        pSheet.TextBoxWithFocus = null;
                }

                if (TBRich == sender)
                   TBRich.ScrollToHome();
            }
        }
        /// <summary>
        /// Any edit after init marks the sheet dirty and lets the active page layout react to the
        /// change.
        /// </summary>
        void onTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Inited) return;

            wpfCustomPropsSheet pSheet = customPropsSheetCreator.getSheet();
            if (pSheet != null)
            {
                pSheet.Dirty = true;
                pSheet.getActivePageLayout().checkIfLWAndReloadProps(this);
            }
        }
        /// <summary>
        /// Records this box as the focused one on mouse down, before the click reaches the rich
        /// text box.
        /// </summary>
        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!Inited) return;
            wpfCustomPropsSheet pSheet = customPropsSheetCreator.getSheet();
            if (pSheet != null)
                pSheet.TextBoxWithFocus = this;
        }
       
        /// <summary>
        /// Kept empty on purpose; it has no effect.
        /// </summary>
        public void unLinkControl()
        {
           
        }
       
        //-------------------------------
        public  bool isLinked()
        {
           
            // Only the first paragraph is scanned; a boxed value with empty text does not count as
            // linked.
            Paragraph para = TBRich.Document.Blocks.FirstBlock as Paragraph;
            if (para != null)
            {
                foreach (Inline inLine in para.Inlines)
                {
                    if (inLine is InlineUIContainer)
                    {
                        InlineUIContainer inLineContainer = inLine as InlineUIContainer;
                        if (inLineContainer.Child != null && inLineContainer.Child is TextBlock)
                        {
                            TextBlock tb = inLineContainer.Child as TextBlock;
                            if (tb.Text != String.Empty)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        //-------------------------------
        public override string GetPropValue()
        {
            // The unresolved form is returned so that links are kept when the value is saved.
            string val = getFullText(true);

            // An empty value means the box holds no inlines, so the stale name map is cleared to
            // avoid orphaned entries when the control is reused.
            if (val.Equals(String.Empty))
            {
                //We might be doing a label reuse else the textblocks will be left around
                TextBlockName2DimValMap.Clear();
            }
            return val;
        }

        //-------------------------------
        public void setLabel(string strIn)
        {
            // WPF treats "_" in label content as an access key marker; doubling it shows one
            // literal underscore, e.g. "Part_No" shows as "Part_No".
            TBLabel.Content = strIn.Replace("_", "__");//replace underscore chars with two under score chars in order for WPF(it treats underscore as accelerator key to provide keyboard navigation)
        }

        //-------------------------------
        public void setReadOnly(string strIn)
        {
            // Only the exact strings "True" and "False" change state; any other input leaves the
            // box as it is. Setting "False" does not re-enable a box disabled earlier.
            if (strIn == "True")
            {
                TBRich.IsReadOnly = true;
                TBRich.IsEnabled = false;
            }
            else if (strIn == "False")
            {
                TBRich.IsReadOnly = false;
            }
        }

        //-------------------------------
        /// <summary>
        /// setLinkedDimAndResolvedValue: sets the value returned by the linked editor.
        /// </summary>
        /// <param name="dimName">
        /// Fully qualified dimension name(e.g. "D1@Sketch1") or the overridden template property dimension name e.g (Width)
        /// </param>
        /// <param name="resolvedVal">
        /// Length Dimension's value will be set in the textbox(e.g. 3.5667in)
        /// </param>
        /// <param name="bUseCaretPos">
        /// If this is false, the Text Property of the control is assigned the supplied linked values.
        /// If this is true, the Text Property of the textbox is NOT cleared first. The value supplied is 
        /// inserted at the current textbox cursor position and the cursor is placed right after that at the end of the 
        /// supplied text.
        /// </param>
        public void setLinkedDimAndResolvedValue(string dimName, string resolvedVal,bool bUseCaretPos)
        {
            if (dimName == null || dimName.Length == 0) return;
            wpfCustomPropsSheet pSheet = customPropsSheetCreator.getSheet();
            if (pSheet == null) return;

            //When user dbl clicks a dimension in the model to get to the linked editor the wpfTextboxCtrl gets the setLinkedDimAndResolvedValue() call
            //but here for a brief moment there is still a current selection on the RTB and the text that from the doc is instantly appended to the
            //current selection opposed to being put in the appropriate caret position and so we end up with garbled strings. To make matters a bit worse
            //the focus remains on the RTB totally irresponsive without any feedback to the user. So we explicitlty  handle the caret pos mode of insertion.
            if (bUseCaretPos)
            {
                insertAtCaretPos(dimName, resolvedVal);
                pSheet.Dirty = true;
                pSheet.TextBoxWithFocus = null;
                return;
            }

            // Makes sure a first paragraph exists so that inlines can be added.
            Paragraph para = TBRich.Document.Blocks.FirstBlock as Paragraph;
            if (para == null)
            {
                TBRich.Document.Blocks.Clear();
                Paragraph inPara = new Paragraph();
                TBRich.Document.Blocks.Add(inPara);
                para = TBRich.Document.Blocks.FirstBlock as Paragraph;
                if (para == null)
                {
                    //error
                    return;
                }
            }

            para.Inlines.Clear();

            //Create a textblock, turn on the hasBorder to provide the border over the value. 
            if (dimName.Contains("$PLMPRP") ||dimName.Contains("$PRP"))
            {
                TextBlock tb = new TextBlock();
                // Names come from the map count, e.g. with two entries the next name is "tb2";
                // they stay unique only while entries are never removed one at a time.
                tb.Name = "tb" + TextBlockName2DimValMap.Count.ToString();
                tb.Text = resolvedVal;
                TextBlockName2DimValMap.Add(tb.Name, dimName);
                para.Inlines.Add(tb);
            }
            else
            {
                //Supplied dimName can have mix of full dim name and string literals
                char[] delimiterChars = { '"' };
                // Splitting on quotes alternates literal text and quoted names, e.g. "D1@Sketch1"
                // x 2 gives "", "D1@Sketch1", " x 2".
                string[] dimNames = dimName.Split(delimiterChars);
                foreach (string name in dimNames)
                {
                    int inLineCountBeforeDimValIsInserted = para.Inlines.Count;
                    if (name.Length > 0)
                    {
                        //only fully qualified dim names have the '@' in them and so we want to create the textblocks
                        if (name.Contains("@"))
                        {
                            string componentName = BaseControl.PropName;//Assigned for template file mode
                            bool applyConfig = BaseControl.ApplyConfig;

                            //Restore the double quotes in the dim name so that we can look it up with the API
                            string Origname = "\"" + name + "\"";
                            string resolvedVal2 = pSheet.SwSessionInterface.getResolvedDimValue(Origname,applyConfig,componentName);
                            // The session gives back its input unchanged when it cannot resolve
                            // it; that case falls through and the text is kept as plain text.
                            if (!resolvedVal2.Equals(Origname))//i.e successfully resolved the dim value
                            {
                                //create the borderd textblock
                                TextBlock tbForDims = new TextBlock();
                                tbForDims.Name = "tb" + TextBlockName2DimValMap.Count.ToString();
                                tbForDims.Text = resolvedVal2;
                                TextBlockName2DimValMap.Add(tbForDims.Name, Origname);
                                para.Inlines.Add(tbForDims);
                            }
                        }

                        //Now the for non fully qualified dimendion names, just add the val to the rich text block
                        if (inLineCountBeforeDimValIsInserted == para.Inlines.Count)
                            para.Inlines.Add(name);
                    }
                }
            }
            // Clears focus so that a later dimension selection does not insert into this box
            // again.
            pSheet.TextBoxWithFocus = null;
        }

        //-------------------------------
        public void setValue(string strIn)
        {
            // Replaces all content with one plain run and drops any boxed values; the name map is
            // left unchanged.
            Paragraph para = TBRich.Document.Blocks.FirstBlock as Paragraph;
            if (para == null)
            {
                TBRich.Document.Blocks.Clear();
                Paragraph inPara = new Paragraph();
                TBRich.Document.Blocks.Add(inPara);
                para = TBRich.Document.Blocks.FirstBlock as Paragraph;
                if (para == null)
                {
                    //error
                    return;
                }
            }
            para.Inlines.Clear();

            para.Inlines.Add(strIn);
            // "***" marks a property whose values differ across the selected documents, so a
            // tooltip lists each document's value.
            if (strIn.Equals("***"))
            {
                para.TextAlignment = TextAlignment.Left;
                setupTooltip();
            }
            else
            {
                para.TextAlignment = TextAlignment.Left;
            }
        }

        //------------------
        public void setupTooltip()
        {
            if (PropList == null || PropList.Count == 0) return;

            ToolTip helpToolTip = new ToolTip();

            StackPanel sp = new StackPanel();
            wpfCustomPropsSheet pSheet = customPropsSheetCreator.getSheet();
            if (pSheet != null && pSheet.DocsListBox != null)
            {             
                CPListBoxItemsList items = pSheet.DocsListBox.ItemsList;
                // Indexes PropList by the document list's position, so PropList must hold at least
                // as many entries as there are documents.
                for (int i = 0; i < items.Count; ++i)
                {
                    TextBlock tbtooltip = new TextBlock();
                    tbtooltip.Text = items[i] + "::" + PropList[i];
                    tbtooltip.HorizontalAlignment = HorizontalAlignment.Left;
                    sp.Children.Add(tbtooltip);
                }
            }

            helpToolTip.Content = sp;
           
            TBRich.ToolTip = helpToolTip;
        }

        //-------------------------------
        public string getFullText(bool bGetUnResolved)
        {
            // Only the first paragraph is read; elements that are neither runs nor boxed
            // TextBlocks are skipped.
            string val = "";

            //Go thru the selected property and separate out the linked panel props.
            Paragraph para = TBRich.Document.Blocks.FirstBlock as Paragraph;
            if (para != null)
            {
                foreach (Inline inLine in para.Inlines)
                {
                    if (inLine is InlineUIContainer)
                    {
                        InlineUIContainer inLineContainer = inLine as InlineUIContainer;
                        if (inLineContainer.Child != null && inLineContainer.Child is TextBlock)
                        {
                            TextBlock tb = inLineContainer.Child as TextBlock;

                            if (bGetUnResolved)
                            {
                                string unResolvedVal;
                                // A boxed value whose name is not in the map contributes nothing
                                // to the unresolved text.
                                if (TextBlockName2DimValMap.TryGetValue(tb.Name, out unResolvedVal))
                                {
                                    val += unResolvedVal;
                                }
                            }
                            else
                            {
                                val += tb.Text;
                            }
                        }
                    }
                    else if (inLine is Run)
                    {
                        val += (inLine as Run).Text;
                    }
                }
            }
            return val;
        }

        //-------------------------------
        private void insertAtCaretPos(string dimName, string resolvedVal)
        {
            // Any exception during the inline rework is swallowed, so a failed insert leaves the
            // box unchanged and raises no error.
            try
            {
                TextPointer cPos =  TBRich.CaretPosition;
                // Text between the start of the current run and the caret; it is used to split the
                // run at the caret.
                string textInRun = cPos.GetTextInRun(LogicalDirection.Backward);
                TextPointer otherPos = cPos.GetNextContextPosition(LogicalDirection.Backward);

                if (cPos.Paragraph != null && cPos.Paragraph.Inlines.Count > 0)
                {
                    foreach (Inline inline in cPos.Paragraph.Inlines)
                    {
                        // The offset from this inline's start to the context position just before
                        // the caret decides where the new box goes.
                        int diff = inline.ContentStart.GetOffsetToPosition(otherPos);//Non-zero negative integer means has offset past the start pos of this inline

                        //This is the case when the cursor is at the end of the run. We need to split this run and insert TextBlock inline
                        //between the splits if caret pos is right end of Inline.
                        if (diff == 0)
                        {
                            Run run = inline as Run;
                            if (run == null)
                                break;

                            //Get the remaining stuff that follows the caret in this Inline, before we mess with this inline below
                            string textAfterCaretPos = run.Text.Substring(textInRun.Length, run.Text.Length - textInRun.Length);

                            //First move the text before the retrieved caret pos to the left of the current inline
                            cPos.Paragraph.Inlines.InsertBefore(inline, new Run(textInRun));

                            //Now create the Rich TextBlock and insert it after at caret position(using the InlineUIContainer)
                            TextBlock tb = new TextBlock();
                            tb.Name = "tb" + TextBlockName2DimValMap.Count.ToString();
                            tb.Text = resolvedVal;
                            TextBlockName2DimValMap.Add(tb.Name, dimName);
                            InlineUIContainer inLineContainer = new InlineUIContainer(tb);
                            cPos.Paragraph.Inlines.InsertBefore(inline, inLineContainer);

                            //Now move the text after the caret pos to follow the textblock
                            cPos.Paragraph.Inlines.InsertAfter(inline, new Run(textAfterCaretPos));

                            //Remove this inline since we cut one Inline in half and moved the left and right halves around(with the
                            //help of textblock) from the caret pos
                            cPos.Paragraph.Inlines.Remove(inline);
                            break;
                        }
                        //Check if this inLine is one char after the cPos is pointing at. since  the offset has given as 1,it means the current 
                        //inLine is one char ahead of where the cursor is sitting in and so insert this textblock after the current inLine. 
                        else if (diff == 1 && inline is InlineUIContainer)
                        {
                            TextBlock tb = new TextBlock();
                            tb.Name = "tb" + TextBlockName2DimValMap.Count.ToString();
                            tb.Text = resolvedVal;
                            TextBlockName2DimValMap.Add(tb.Name, dimName);
                            InlineUIContainer inLineContainer = new InlineUIContainer(tb);
                            cPos.Paragraph.Inlines.InsertAfter(inline, inLineContainer);
                            break;
                        }
                        //Well, caret pos is before the current Inline, so make a rich-text-box inLine and put it in
                        else if (diff < 0)
                        {
                            TextBlock tb = new TextBlock();
                            tb.Name = "tb" + TextBlockName2DimValMap.Count.ToString();
                            tb.Text = resolvedVal;
                            TextBlockName2DimValMap.Add(tb.Name, dimName);
                            InlineUIContainer inLineContainer = new InlineUIContainer(tb);
                            cPos.Paragraph.Inlines.InsertBefore(inline, inLineContainer);
                            break;
                        }
                    }
                    // Returns here even when no branch matched, in which case nothing is inserted.
                    return;
                }

                //User is trying to use caret pos  insert mode in an empty text box.  let it do the regular insert
                Paragraph para = TBRich.Document.Blocks.FirstBlock as Paragraph;
                if (para == null)
                {
                    TBRich.Document.Blocks.Clear();
                    Paragraph inPara = new Paragraph();
                    TBRich.Document.Blocks.Add(inPara);
                    para = TBRich.Document.Blocks.FirstBlock as Paragraph;
                    if (para == null)
                    {
                        //error
                        return;
                    }
                }

                TextBlock tbt = new TextBlock();
                tbt.Name = "tb" + TextBlockName2DimValMap.Count.ToString();
                tbt.Text = resolvedVal;
                TextBlockName2DimValMap.Add(tbt.Name, dimName);
                para.Inlines.Add(tbt);
            }
            catch (System.Exception)
            {
            }
        }
        //-------------------------------
        private void PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // If the user is pasting any readonly contents,like screen shots
            if (e.Command == ApplicationCommands.Paste)
            {
                // Blocks pasting of content that has no text, such as images, which would
                // otherwise enter the box as objects that hold no value.
                if (!Clipboard.ContainsText())
                {
                    e.Handled = true;
                }
            }
        }
        //-------------------------------
        private void TBRich_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Disable the paste button from the context menu (but leave
            // ctrl+v enabled), if the clipboard contains an image in it.
            if (Clipboard.ContainsImage())
            {
                PasteMenuItem.IsEnabled = false;
            }
            else
            {
                PasteMenuItem.IsEnabled = true;
            }
        }
    }
}
