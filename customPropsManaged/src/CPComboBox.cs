/*
 * Builds a combo box control from an XML node and fills its item list from inline XML values, a
 * text or CSV file, or a range of an Excel workbook read through COM interop. When other controls
 * are named as parents, the constructor first builds a map from joined parent values, such as
 * "US_NY", to a ParentItemData whose item set is then filled from SubData elements or spreadsheet
 * rows; getItemsList later picks the set matching the parents' current selections. Excel access
 * goes through one static Application object, a static cache of open workbooks keyed by path, and
 * a static cache of cell texts keyed by path, sheet index and cell address that is dropped when
 * the file's last write time changes. Parent controls must be registered before the map is built,
 * and the map must exist before SubData or rows are read, which is the order the constructor
 * follows. excelRelease releases the cached workbooks and quits Excel, after which the next Excel
 * read starts a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Office.Interop.Excel;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace customPropsManaged
{
    public class CPComboBox : CPControl
    {
        /// <summary>
        /// Set from the UserDefineable attribute; only a case-insensitive "true" makes it true.
        /// </summary>
        bool m_bEditable;
        DataSourceType_e m_SrcType;
        ControlModeComboBox_e m_Mode;
        String m_DateFormat = string.Empty;
        String m_SrcPath = string.Empty;
        String m_Range = string.Empty;
        String m_ColName = string.Empty;
        /// <summary>
        /// Excel sheet indexes start at 1, so this default selects the first worksheet;
        /// readExcelFile can overwrite it with the sheet named in a SubData key.
        /// </summary>
        int m_SheetIndex = 1;
        /// <summary>
        /// Null until the constructor finds at least one parent control. Keys are parent values
        /// joined with "_" in the order of m_ParentCtrlsList, e.g. "US_NY" for parents Country then
        /// City; with a single parent the key is just its value.
        /// </summary>
        protected Dictionary<String, ParentItemData> m_UniqueKeyToParentItemDataMap = null;
        /// <summary>
        /// Order matters: it fixes the order of segments in every key built by
        /// createParentItemDataMap, getUniqueKeyFromParentCtrls and the spreadsheet row scan.
        /// </summary>
        protected List<CPControl> m_ParentCtrlsList = new List<CPControl>();
        /// <summary>
        /// Items shown when there is no parent, or the last set copied in by getItemsList.
        /// </summary>
        CPComboItemsList m_ItemsList = new CPComboItemsList();
        /// <summary>
        /// Taken by the static methods that read or change storedExcelDataList and
        /// storedExcelCacheWorkbook.
        /// </summary>
        static readonly object lockObj = new object();
        /// <summary>
        /// Cached cell texts, one entry per workbook path and sheet index, shared by every combo
        /// box in the process.
        /// </summary>
        public static List<ExcelCachedData> storedExcelDataList = new List<ExcelCachedData>();
        /// <summary>
        /// Workbooks kept open between reads; their references are released only by
        /// closeAllStoredExcelWorkbook.
        /// </summary>
        public static List<ExcelCachedWorkbook> storedExcelCacheWorkbook = new List<ExcelCachedWorkbook>();

        /// <summary>
        /// Created on the first Excel read and shared by all instances until excelRelease sets it
        /// back to null.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Application ExcelObj = null;

        public List<CPControl> getParentControlList()
        {
            return m_ParentCtrlsList;
        }

        /// <summary>
        /// Ignores a control already in the list, so the same parent never adds a second key
        /// segment.
        /// </summary>
        protected void addParentControl(CPControl ctrl)
        {
            if (-1 == m_ParentCtrlsList.IndexOf(ctrl))
            {
                m_ParentCtrlsList.Add(ctrl);
            }
        }

        /// <summary>
        /// Flattens a parent chain into this control's list with ancestors ahead of the given
        /// control. A combo with no parents is added alone; otherwise its own list, already
        /// flattened the same way, is copied first. Example: if City has parents [Country], calling
        /// this with City gives [Country, City]. Controls that are not CPComboBox are not added
        /// here.
        /// </summary>
        protected void addAllRecursiveParents(CPControl ctrl)
        {
            CPComboBox ctrlCombo = ctrl as CPComboBox;
            if (ctrlCombo != null)
            {
                if (ctrlCombo.m_ParentCtrlsList.Count == 0)
                {
                    addParentControl(ctrlCombo);
                }
                else
                {
                    foreach (CPControl cb in ctrlCombo.m_ParentCtrlsList)
                    {
                        addParentControl(cb);
                    }
                    addParentControl(ctrl);
                }
            }
        }

        /// <summary>
        /// parentCtrl is used only for list groups; there, source settings also come from the group
        /// box and may then be overridden by the Data element's attributes below.
        /// </summary>
        public CPComboBox(CPGroupBox parentGB, XmlNode nodeIn, CPControl parentCtrl = null)
            : base(parentGB, nodeIn)
        {
            if (nodeIn != null)
            {
                if (parentGB.IsListGroup)
                {
                    if (parentCtrl != null)
                    {
                        addAllRecursiveParents(parentCtrl);
                    }

                    SourceType = parentGB.SourceType;
                    SourcePath = parentGB.SourcePath;
                    SheetIndex = parentGB.SheetIndex;
                    DataRange = parentGB.DataRange;
                    // When the group's path does not exist, the same file name is tried next to
                    // the XML file; e.g. a missing lists\items.xlsx with the XML in a folder cfg
                    // becomes cfg\items.xlsx if that file exists, otherwise the path is kept.
                    if (!System.IO.File.Exists(SourcePath))
                    {
                        // list spreadsheet file in the same directory of the xml file
                        String fileName = System.IO.Path.GetFileName(SourcePath);
                        Uri xmlFilePath = new Uri(nodeIn.BaseURI);
                        String xmlDirectory = xmlFilePath.LocalPath;
                        xmlDirectory = System.IO.Path.GetDirectoryName(xmlDirectory);
                        fileName = xmlDirectory + "\\" + fileName;
                        if (System.IO.File.Exists(fileName))
                        {
                            SourcePath = fileName;
                        }
                    }
                }

                foreach (XmlAttribute attrib in nodeIn.Attributes)
                {
                    string name = attrib.LocalName;
                    switch (name)
                    {
                        case "DateFormat":
                            DateFormat = attrib.Value;
                            break;
                        case "UserDefineable":
                            // Compare with ignoreCase true, so "True" or "TRUE" count; any other
                            // value makes the box not editable.
                            int ret = string.Compare(attrib.Value, "true", true);
                            if (ret == 0)
                            {
                                Editable = true;
                            }
                            else
                            {
                                Editable = false;
                            }
                            break;
                        case "Mode":
                            // Only the exact texts "Date" and "Yes/No" pick a mode; anything else
                            // resets the mode to None.
                            switch (attrib.Value)
                            {
                                case "Date": CBMode = ControlModeComboBox_e.DateAsCalendar; break;
                                case "Yes/No": CBMode = ControlModeComboBox_e.YesNo; break;
                                default: CBMode = ControlModeComboBox_e.None; break;
                            }
                            break;
                    }
                }
                if (nodeIn.HasChildNodes)
                {
                    // Attributes come from the first Data element only; without one, the control
                    // gets no source and no items.
                    XmlNode dataNode = nodeIn.SelectSingleNode("./Data");
                    if (dataNode != null)
                    {
                        foreach (XmlAttribute attrib in dataNode.Attributes)
                        {
                            string name = attrib.LocalName;
                            switch (name)
                            {
                                case "Path":
                                    // Values read here override those copied from a list group
                                    // box.
                                    SourcePath = attrib.Value;
                                    break;
                                case "SourceType":
                                    if (attrib.Value.Equals("Text"))
                                    {
                                        SourceType = DataSourceType_e.Text;
                                    }
                                    else if (attrib.Value.Equals("Excel"))
                                    {
                                        SourceType = DataSourceType_e.Excel;
                                    }
                                    else if (attrib.Value.Equals("List"))
                                    {
                                        SourceType = DataSourceType_e.List;
                                    }
                                    else if (attrib.Value.Equals("MSAccess"))
                                    {
                                        // An MSAccess source only shows this message; SourceType
                                        // keeps its earlier value, so loading later follows
                                        // whatever type that was.
                                        MessageBox.Show("Microsoft Access Database files are no more supported as input.");
                                    }
                                    break;
                                case "Range":
                                    DataRange = attrib.Value;
                                    break;
                                case "SheetIndex":
                                    // Convert.ToInt32 throws on non-numeric text, and the
                                    // exception leaves the constructor.
                                    SheetIndex = Convert.ToInt32(attrib.Value);
                                    break;
                                case "Column":
                                    ColumnName = attrib.Value;
                                    break;
                            }
                        }

                        {
                            // Parents are resolved by name inside the same group box; names that
                            // resolve to no control are skipped.
                            XmlNodeList parentControlNodeList = nodeIn.SelectNodes("./Data/Parents/ParentControl");
                            foreach (XmlNode node in parentControlNodeList)
                            {
                                if (ParentGroupBox != null)
                                {
                                    if (!string.IsNullOrEmpty(node.InnerText))
                                    {
                                        CPControl parentControl = ParentGroupBox.getChildbyName(node.InnerText);
                                        if (parentControl != null)
                                        {
                                            addParentControl(parentControl);
                                        }
                                    }
                                }
                            }
                        }
                        // The map has to be built after all parents are known and before SubData
                        // is read, because SubData entries are only kept when their key is already
                        // in the map.
                        if (m_ParentCtrlsList.Count > 0)
                        {
                            createParentItemDataMapFromParentValues();
                        }

                        if (SourceType == DataSourceType_e.List)
                        {
                            if (dataNode.HasChildNodes)
                            {
                                // With parents, items are grouped per parent combination; without,
                                // every Data child with text becomes a flat item.
                                if (isValidParentDefined())
                                {
                                    XmlNodeList subdataNodeListList = nodeIn.SelectNodes("./Data/SubData");
                                    foreach (XmlNode subdataNode in subdataNodeListList)
                                    {
                                        // ParentValue texts are joined in document order, so they
                                        // must be listed in the same order as the parents for the
                                        // key to match.
                                        string uniqueKeyForParentComboItemDataMap = null;
                                        XmlNodeList parentValueNodeList = subdataNode.SelectNodes("ParentValue");
                                        foreach (XmlNode parentValueNode in parentValueNodeList)
                                        {
                                            // Because the test is on the joined string being
                                            // empty, an empty first ParentValue leaves no leading
                                            // separator: values "" and "NY" yield "NY", not "_NY".
                                            if (string.IsNullOrEmpty(uniqueKeyForParentComboItemDataMap))
                                            {
                                                uniqueKeyForParentComboItemDataMap = parentValueNode.InnerText;
                                            }
                                            else
                                            {
                                                uniqueKeyForParentComboItemDataMap = uniqueKeyForParentComboItemDataMap + "_" + parentValueNode.InnerText;
                                            }
                                        }
                                        ParentItemData parentCBItemData = null;
                                        if (!string.IsNullOrEmpty(uniqueKeyForParentComboItemDataMap) &&
                                            m_UniqueKeyToParentItemDataMap != null)
                                        {
                                            // SubData whose key is not in the map, or that has no
                                            // ParentValue at all, is ignored.
                                            if (m_UniqueKeyToParentItemDataMap.TryGetValue(uniqueKeyForParentComboItemDataMap, out parentCBItemData))
                                            {
                                                XmlNodeList ItemListNodeList = subdataNode.SelectNodes("SubItem");
                                                foreach (XmlNode ItemNode in ItemListNodeList)
                                                {
                                                    if (!string.IsNullOrEmpty(ItemNode.InnerText))
                                                    {
                                                        // itemStrHash is a set, so repeated SubItem texts
                                                        // collapse into one.
                                                        parentCBItemData.itemStrHash.Add(ItemNode.InnerText);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Every child element with text counts, whatever its element
                                    // name.
                                    foreach (XmlNode itemNode in dataNode.ChildNodes)
                                    {
                                        if (!string.IsNullOrEmpty(itemNode.InnerText))
                                        {
                                            m_ItemsList.Add(itemNode.InnerText);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Stays null unless this is an Excel source with parents and SubData
                            // children; outside a list group, null makes readExcelFile read the
                            // whole DataRange into the flat list.
                            List<KeyValuePair<String, ParentItemData>> listOfParentDataAndRange = null;

                            if (this.SourceType == DataSourceType_e.Excel &&
                                isValidParentDefined() &&
                                dataNode.HasChildNodes)
                            {
                                listOfParentDataAndRange = new List<KeyValuePair<String, ParentItemData>>();
                                XmlNodeList subdataNodeListList = nodeIn.SelectNodes("./Data/SubData");

                                foreach (XmlNode subdataNode in subdataNodeListList)
                                {
                                    string uniqueKeyForParentComboItemDataMap = null;
                                    XmlNodeList parentValueNodeList = subdataNode.SelectNodes("ParentValue");

                                    foreach (XmlNode parentValueNode in parentValueNodeList)
                                    {
                                        if (string.IsNullOrEmpty(uniqueKeyForParentComboItemDataMap))
                                        {
                                            uniqueKeyForParentComboItemDataMap = parentValueNode.InnerText;
                                        }
                                        else
                                        {
                                            uniqueKeyForParentComboItemDataMap = uniqueKeyForParentComboItemDataMap + "_" + parentValueNode.InnerText;
                                        }
                                    }

                                    ParentItemData parentCBItemData = null;

                                    if (!string.IsNullOrEmpty(uniqueKeyForParentComboItemDataMap) &&
                                        m_UniqueKeyToParentItemDataMap != null)
                                    {
                                        if (m_UniqueKeyToParentItemDataMap.TryGetValue(uniqueKeyForParentComboItemDataMap, out parentCBItemData))
                                        {
                                            // Encodes the sheet and range into one string that
                                            // readExcelFile parses back, e.g. SheetIndex "2" and
                                            // Range "A1:A5" give "Sheet2(A1:A5)". Both attributes
                                            // must be present here, since they are read without a
                                            // null check.
                                            string rangeKeyname = "Sheet" + subdataNode.Attributes["SheetIndex"].Value + "(" +
                                                subdataNode.Attributes["Range"].Value + ")";
                                            KeyValuePair<String, ParentItemData> keyValueData = new KeyValuePair<String, ParentItemData>(rangeKeyname, parentCBItemData);
                                            listOfParentDataAndRange.Add(keyValueData);
                                        }
                                    }
                                }
                            }
                            // For Excel sources the pairs above restrict reading to each SubData's
                            // own range; a Text source ignores them.
                            loadComboItemsFromSource(listOfParentDataAndRange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively walks every combination of parent values and creates one empty
        /// ParentItemData per combination, keyed by the values joined with "_". The root call takes
        /// the first parent's items; each deeper call takes the next parent's items, and when that
        /// parent is itself a dependent combo, only the items valid under the values chosen so far.
        /// Example with parents A (a1, a2) and B (b1): keys "a1_b1" and "a2_b1", each holding the
        /// header pairs (A, a1 or a2) and (B, b1). With only A, the keys are "a1" and "a2".
        /// </summary>
        protected void createParentItemDataMap(List<CPControl> parentCtrlsList,
            List<KeyValuePair<CPControl, string>> localParentCtrlAndValList,
            bool rootElem = false)
        {
            if (parentCtrlsList.Count > 0)
            {
                CPControl ctrl = parentCtrlsList[0];
                if (ctrl != null)
                {
                    if (!rootElem)
                    {
                        // Rebuilds the key prefix from the pairs chosen so far, e.g. [(A, a1), (B,
                        // b2)] gives "a1_b2".
                        string inheritedParentValueStr = string.Empty;
                        foreach (KeyValuePair<CPControl, string> parentCtrlItemVal in localParentCtrlAndValList)
                        {
                            if (inheritedParentValueStr == string.Empty)
                            {
                                inheritedParentValueStr = parentCtrlItemVal.Value;
                            }
                            else
                            {
                                inheritedParentValueStr = inheritedParentValueStr + "_" + parentCtrlItemVal.Value;
                            }
                        }
                        List<string> ctrlItemsList;
                        if (ctrl.Type == (int)ControlType_e.ComboBox)
                        {
                            CPComboBox ctrlComboBox = ctrl as CPComboBox;
                            // A dependent parent contributes only the items stored under the
                            // prefix, e.g. City lists only the cities stored under "US"; an
                            // unknown prefix gives no items and so no keys below it.
                            if (ctrlComboBox != null && ctrlComboBox.isValidParentDefined())
                            {
                                ctrlItemsList = ctrlComboBox.getListOfItemsFromUniqueKey(inheritedParentValueStr)
                                    .ToList<string>();
                            }
                            else
                            {
                                ctrlItemsList = ctrl.getListOfItemsInControl();
                            }
                        }
                        else
                        {
                            ctrlItemsList = ctrl.getListOfItemsInControl();
                        }
                        foreach (string ctrlItem in ctrlItemsList)
                        {
                            KeyValuePair<CPControl, string> currentCtrlParentPair = new KeyValuePair<CPControl, string>(ctrl, ctrlItem);

                            // Each branch gets its own copy of the chosen pairs so sibling values
                            // do not leak into each other's headers.
                            List<KeyValuePair<CPControl, string>> headerCtrlValPairList = new List<KeyValuePair<CPControl, string>>(localParentCtrlAndValList);
                            headerCtrlValPairList.Add(currentCtrlParentPair);
                            if (parentCtrlsList.Count == 1)
                            {
                                ParentItemData data = new ParentItemData();
                                // Writing through the indexer means a repeated combination
                                // replaces the earlier entry instead of throwing.
                                string uniqueKeyForParentComboItemDataMap = inheritedParentValueStr + "_" + ctrlItem;
                                data.headerAndValueList = headerCtrlValPairList;
                                m_UniqueKeyToParentItemDataMap[uniqueKeyForParentComboItemDataMap] = data;
                            }
                            else
                            {
                                // Copied before removing the head, because the caller's loop
                                // reuses parentCtrlsList for its next item.
                                List<CPControl> remainingCtrlParentPairList = new List<CPControl>(parentCtrlsList);
                                remainingCtrlParentPairList.RemoveAt(0);
                                createParentItemDataMap(remainingCtrlParentPairList, headerCtrlValPairList, false);
                            }
                        }
                    }
                    else //rootElem == true
                    {
                        // The root removes its head in place; this changes only the copy made by
                        // createParentItemDataMapFromParentValues, and deeper calls copy before
                        // removing, so the shortened list stays the same for every pass of this
                        // loop.
                        parentCtrlsList.RemoveAt(0);
                        foreach (string ctrlValItem in ctrl.getListOfItemsInControl())
                        {
                            List<KeyValuePair<CPControl, string>> headerCtrlValPairList = new List<KeyValuePair<CPControl, string>>();
                            KeyValuePair<CPControl, string> currentCtrlParentPair = new KeyValuePair<CPControl, string>(ctrl, ctrlValItem);
                            headerCtrlValPairList.Add(currentCtrlParentPair);
                            if (parentCtrlsList.Count == 0)
                            {
                                ParentItemData data = new ParentItemData();
                                data.headerAndValueList.Add(currentCtrlParentPair);
                                // With a single parent the key is the bare value, with no "_"
                                // separator.
                                m_UniqueKeyToParentItemDataMap[ctrlValItem] = data;
                            }
                            else
                            {
                                createParentItemDataMap(parentCtrlsList, headerCtrlValPairList, false);
                            }
                        }
                    }
                }
            }
        }

        protected void createParentItemDataMapFromParentValues()
        {
            if (isValidParentDefined())
            {
                // A fresh map replaces any earlier one, so calling this again discards items
                // already collected.
                m_UniqueKeyToParentItemDataMap = new Dictionary<string, ParentItemData>();
                // Copied because the root step of createParentItemDataMap removes its first
                // element.
                List<CPControl> parentCtrlsList = new List<CPControl>(m_ParentCtrlsList);
                createParentItemDataMap(parentCtrlsList, null, true);
            }
        }

        /// <summary>
        /// Repopulates the WPF combo from the current parent selections and reselects the previous
        /// text if it is among the new items. index counts added items, so it equals each item's
        /// position as it is added; with duplicate texts the last match wins.
        /// </summary>
        public void modifyComboBoxItemsBasedOnParentSelection()
        {
            if (ParentGroupBox != null && m_ParentCtrlsList.Count > 0)
            {
                wpfCPComboBox wpfElem = AssociatedWPFElem as wpfCPComboBox;
                if (wpfElem != null)
                {
                    string curUserSelectedItem = wpfElem.getSelectedItem();
                    wpfElem.clearItems();
                    int index = -1;
                    foreach (string item in getItemsList())
                    {
                        wpfElem.AddItem(item);
                        index++;
                        if (item == curUserSelectedItem)
                        {
                            wpfElem.SetSelectedIndex(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True whenever at least one parent was registered; callers use it to choose between the
        /// keyed map and the flat item list.
        /// </summary>
        public bool isValidParentDefined()
        {
            if (m_ParentCtrlsList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the direct list first, then asks each combo parent the same question, so a
        /// control two or more levels up also counts.
        /// </summary>
        public bool isDirectOrIndirectParent(CPControl parentCtrl)
        {
            if (m_ParentCtrlsList.Find(inpPropControl => inpPropControl == parentCtrl) != null)
            {
                return true;
            }
            for (int i = 0; i < m_ParentCtrlsList.Count; i++)
            {
                CPComboBox parentCombo = m_ParentCtrlsList[i] as CPComboBox;
                if (parentCombo != null)
                {
                    if (parentCombo.isDirectOrIndirectParent(parentCtrl))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Joins the parents' current selections in list order, matching how map keys are built; a
        /// parent with no selection contributes no segment. Example: Country "US" and City "NY"
        /// selected give "US_NY".
        /// </summary>
        protected string getUniqueKeyFromParentCtrls()
        {
            string uniqueKeyForParentData = string.Empty;
            int count = m_ParentCtrlsList.Count;
            for (int i = 0; i < count; i++)
            {
                CPControl parentCtrl = m_ParentCtrlsList[i];
                if (parentCtrl != null && parentCtrl.getSelectedItem() != null)
                {
                    string curUserSelectedItem = parentCtrl.getSelectedItem();
                    if (uniqueKeyForParentData == string.Empty)
                    {
                        uniqueKeyForParentData = curUserSelectedItem;
                    }
                    else
                    {
                        uniqueKeyForParentData = uniqueKeyForParentData + "_" + curUserSelectedItem;
                    }
                }
            }
            return uniqueKeyForParentData;
        }

        /// <summary>
        /// Returns the stored set itself, not a copy, so changes to it change the map; an empty or
        /// unknown key gives a new empty set.
        /// </summary>
        protected HashSet<string> getListOfItemsFromUniqueKey(string uniqueKey)
        {
            ParentItemData parentCBItemData;
            if (m_UniqueKeyToParentItemDataMap != null &&
                !string.IsNullOrEmpty(uniqueKey) &&
                m_UniqueKeyToParentItemDataMap.TryGetValue(uniqueKey, out parentCBItemData))
            {
                return parentCBItemData.itemStrHash;
            }
            return new HashSet<string>();
        }

        /// <summary>
        /// Appends this control's own items after whatever the base class returns.
        /// </summary>
        public override List<string> getListOfItemsInControl()
        {
            List<string> strRetList = base.getListOfItemsInControl();
            foreach (var item in m_ItemsList)
            {
                strRetList.Add(item.ToString());
            }
            return strRetList;
        }

        /// <summary>
        /// List sources were filled from XML in the constructor, so only Text and Excel need work
        /// here.
        /// </summary>
        public void loadComboItemsFromSource(List<KeyValuePair<String, ParentItemData>> listOfParentDataAndRange)
        {
            switch (SourceType)
            {
                case DataSourceType_e.Text:
                    {
                        readTextFile();
                        break;
                    }
                case DataSourceType_e.Excel:
                    {
                        readExcelFile(listOfParentDataAndRange);
                        break;
                    }

            }
        }

        /// <summary>
        /// Reads items from SourcePath when it exists and ends in ".txt" or ".csv"; EndsWith is
        /// case-sensitive, so ".TXT" is not read. Any exception ends reading without notice and
        /// items already added stay.
        /// </summary>
        void readTextFile()
        {
            try
            {
                if (!System.IO.File.Exists(SourcePath))
                    return;

                if (SourcePath.EndsWith(".txt"))
                {
                    // For .txt every line becomes an item as-is, including empty lines.
                    System.IO.StreamReader file = System.IO.File.OpenText(SourcePath);
                    string readLineStr = null;
                    while ((readLineStr = file.ReadLine()) != null)
                    {
                        m_ItemsList.Add(readLineStr);
                    }
                    file.Close();
                }
                else if (SourcePath.EndsWith(".csv"))
                {
                    string data = System.IO.File.ReadAllText(SourcePath);
                    // For CSV text containing commas, each comma piece that also holds line breaks
                    // is split into lines, trimmed, and cut at its first empty line. Example:
                    // "a,b\nc,d\n" gives the pieces "a", "b\nc" and "d\n", which yield a, b, c and
                    // d. A piece with no line break is added untrimmed.
                    if (data.Contains(","))
                    {
                        string[] rows = data.Split(',');
                        foreach (var row in rows)
                        {
                            if (row.Contains("\n"))
                            {
                                string[] cells = row.Split(new char[] { '\n' });
                                foreach (var cell in cells)
                                {
                                    // if"", SD lists appeared with an "empty" spot at the end of every read in ts.
                                    if (cell == "") break;
                                    m_ItemsList.Add(cell.Trim());
                                }
                            }
                            else
                            {
                                m_ItemsList.Add(row);
                            }
                        }

                    }
                    else if (data.Contains("\n"))
                    {
                        // Without commas each line is an item, and reading stops at the first
                        // empty line; a file with neither commas nor line breaks yields no items.
                        string[] rows = data.Split(new char[] { '\n' });
                        foreach (var cell in rows)
                        {
                            // if"", SD lists appeared with an "empty" spot at the end of every read in ts.
                            if (cell.ToString() == "") break;
                            if (cell != null)
                                m_ItemsList.Add(cell.ToString().Trim());

                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        //This method will read the cell using excel worksheet instead of saveAs Text
        private String getCellValue(Worksheet excel_worksheet, String cellNumber)
        {
            // Cache entries are keyed by this control's SourcePath and SheetIndex, not by the
            // worksheet passed in, so the caller must pass the worksheet those two name.
            String cellValueStr = String.Empty;
            String origCellNumber = cellNumber;
            if (excel_worksheet != null)
            {
                string cachedValue = string.Empty;
                if (isExcelValueCached(SourcePath, SheetIndex, cellNumber, ref cachedValue))
                {
                    return cachedValue;
                }
                // get_Range with "B3:B3" addresses one cell; the loop keeps the last non-empty
                // trimmed text, which for one cell is just its value.
                cellNumber = cellNumber + ":" + cellNumber;
                Range RetCellValue = excel_worksheet.get_Range(cellNumber);
                foreach (Range r in RetCellValue)
                {
                    if (r != null)
                    {
                        object oval = r.Value2;
                        if (oval != null)
                        {
                            string readValue = oval.ToString();
                            readValue = readValue.Trim();
                            if (!string.IsNullOrEmpty(readValue))
                            {
                                cellValueStr = readValue;
                            }
                        }
                    }
                }
                // An empty result is cached too, so a blank cell is not read again until the file
                // changes. The key is the address as passed, before ":" was appended.
                cacheExcelValue(SourcePath, SheetIndex, origCellNumber, cellValueStr);
            }
            return cellValueStr;
        }

        /// <summary>
        /// Converts a 1-based column number to letters. Subtracting 1 before the modulo makes 26
        /// map to Z instead of rolling over: 28 gives 27 % 26 = 1, B, then (28 - 1) / 26 = 1, A, so
        /// "AB". Zero or negative input gives an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = string.Empty;
            int modulo;
            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }
            return columnName;
        }

        /// <summary>
        /// Reads letters as base-26 digits with A = 1: "AB" gives 1 * 26 + 2 = 28. Lower case is
        /// upper-cased first; null or empty throws ArgumentNullException.
        /// </summary>
        public static int excelColumnNameToNumber(string columnName)
        {
            if (string.IsNullOrEmpty(columnName)) throw new ArgumentNullException("columnName");

            columnName = columnName.ToUpperInvariant();

            int sum = 0;

            for (int i = 0; i < columnName.Length; i++)
            {
                sum *= 26;
                sum += (columnName[i] - 'A' + 1);
            }

            return sum;
        }

        /// <summary>
        /// Splits a range like "B3:D10" into columns B and D and rows 3 and 10, deleting letters to
        /// get the row and digits to get the column. Without exactly one colon all outputs stay
        /// empty and zero; int.Parse throws when a part has no digits or keeps other characters
        /// such as "$".
        /// </summary>
        private void getRowAndColNumbersFromRange(string excelRange,
            out string startColName,
            out string endColName,
            out int startRowNum,
            out int endRowNum)
        {
            startColName = endColName = string.Empty;
            startRowNum = endRowNum = 0;

            string[] retRange = excelRange.Split(':');
            if (retRange.Length == 2)
            {
                string startRange = retRange[0];
                string endRange = retRange[1];

                Regex r = new Regex("[a-zA-Z]");
                startRowNum = int.Parse(r.Replace(startRange, ""));
                endRowNum = int.Parse(r.Replace(endRange, ""));

                Regex r2 = new Regex("[0-9]");
                startColName = r2.Replace(startRange, "");
                endColName = r2.Replace(endRange, "");
            }
        }

        /// <summary>
        /// Exchanges two values through a temporary; used to put range bounds in ascending order.
        /// </summary>
        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Reads a whole rectangle with one Value2 call and stores every cell text in the static
        /// cache, so later getCellValue calls for these cells avoid one COM call each. The ref
        /// parameters are reordered so start is not after end, and the caller's row loop sees that
        /// order.
        /// </summary>
        private void readExcelAllCellValuesInSingleCallForRange(Worksheet excel_worksheet,
            ref string startColName,
            ref string endColName,
            ref int startRowNum,
            ref int endRowNum)
        {

            int startColNum = excelColumnNameToNumber(startColName);
            int endColNum = excelColumnNameToNumber(endColName);
            if (startColNum > endColNum)
            {
                Swap(ref startColName, ref endColName);
                Swap(ref startColNum, ref endColNum);
            }
            if (startRowNum > endRowNum)
            {
                Swap(ref startRowNum, ref endRowNum);
            }

            int rows = endRowNum - startRowNum + 1;
            int cols = endColNum - startColNum + 1;

            Object[,] cellValues = null;

            Microsoft.Office.Interop.Excel.Range r = (Microsoft.Office.Interop.Excel.Range)excel_worksheet.Cells[startRowNum, startColNum];
            // Value2 of a single cell is a scalar, not an array, so it is placed at [1, 1] of a
            // small array to fit the 1-based loop below; for a block, Value2 returns a 1-based
            // rows-by-cols array.
            if (rows == 1 && cols == 1)
            {
                cellValues = new Object[2, 2]; 
                cellValues[1, 1] = r.Value2;
            }
            else
            {
                cellValues = new Object[rows, cols];
                r = r.Resize[rows, cols];
                cellValues = (Object[,])r.Value2;
            }

            int cRow = startRowNum;
            for (int row = 1; row <= rows; row++)
            {
                int cCol = startColNum;
                for (int col = 1; col <= cols; col++)
                {
                    // Rebuilds each element's address: for a block starting at B3, row 1, col 1 is
                    // "B3" and row 2, col 2 is "C4".
                    string currColName = GetExcelColumnName(cCol);
                    string cellNumber = currColName + cRow.ToString();
                    object oCellValue = cellValues[row, col];
                    String cellValueStr = string.Empty;
                    if (oCellValue != null)
                    {
                        cellValueStr = oCellValue.ToString();
                    }
                    // Stored untrimmed; the callers of getCellValue trim what they read from the
                    // cache.
                    cacheExcelValue(SourcePath, SheetIndex, cellNumber, cellValueStr);
                    cCol = cCol + 1;
                }
                cRow = cRow + 1;
            }

        }

        /// <summary>
        /// For each row of DataRange, builds the parent key from the cells in the parents'
        /// ColumnName columns of that row and, when the key is in the map, adds this control's own
        /// column value to that key's set. Example: parents Country in A and City in B, own column
        /// C; row 5 holding US, NY and Queens adds Queens under "US_NY". Every parent must be a
        /// CPComboBox, because the foreach casts each element.
        /// </summary>
        private void fillItemStrHashForListGroup(Worksheet excel_worksheet,
            List<CPControl> parentCtrlsList,
            List<KeyValuePair<string, string>> parentColNameAndValList)
        {
            if (parentCtrlsList.Count > 0)
            {
                String startColName, endColName;
                int startRowNum, endRowNum;
                getRowAndColNumbersFromRange(DataRange, out startColName, out endColName, out startRowNum, out endRowNum);
                // The pre-read covers DataRange only, which by now is this control's own column;
                // parent columns outside it are read and cached cell by cell through getCellValue.
                readExcelAllCellValuesInSingleCallForRange(excel_worksheet,
                    ref startColName, ref endColName, ref startRowNum, ref endRowNum);
                for (int i = startRowNum; i <= endRowNum; i++)
                {
                    string uniqueKeyForParentComboItemDataMap = string.Empty;
                    foreach (CPComboBox ctrl in parentCtrlsList)
                    {
                        string curCell = ctrl.ColumnName + i.ToString();
                        string cellValue = getCellValue(excel_worksheet, curCell);
                        cellValue = cellValue.Trim();
                        // As in the constructor, an empty first cell leaves no leading "_": a
                        // blank cell followed by NY gives "NY".
                        if (uniqueKeyForParentComboItemDataMap == string.Empty)
                        {
                            uniqueKeyForParentComboItemDataMap = cellValue;
                        }
                        else
                        {
                            uniqueKeyForParentComboItemDataMap = uniqueKeyForParentComboItemDataMap + "_" + cellValue;
                        }
                    }

                    ParentItemData parentCBItemData;

                    if (m_UniqueKeyToParentItemDataMap != null &&
                        !string.IsNullOrEmpty(uniqueKeyForParentComboItemDataMap) &&
                        m_UniqueKeyToParentItemDataMap.TryGetValue(uniqueKeyForParentComboItemDataMap, out parentCBItemData))
                    {
                        string curCell = ColumnName + i.ToString();
                        string cellValue = getCellValue(excel_worksheet, curCell);
                        cellValue = cellValue.Trim();
                        // Blank cells are skipped, and the set drops repeats.
                        if (cellValue != string.Empty)
                        {
                            parentCBItemData.itemStrHash.Add(cellValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Narrows DataRange to this control's column over the same rows, then fills either the
        /// keyed sets (with parents) or the flat item list (without). The narrowing changes the
        /// DataRange property itself, so later reads use the new value.
        /// </summary>
        private void fillItemStrHashForListGroupFromExcel(Worksheet excel_worksheet)
        {
            if (excel_worksheet != null)
            {
                if (!string.IsNullOrEmpty(DataRange))
                {
                    string[] retRange = DataRange.Split(':');
                    if (retRange.Length == 2)
                    {
                        string startRange = retRange[0];
                        string endRange = retRange[1];

                        // Only the row digits are kept: "A2:C50" with ColumnName "D" becomes
                        // "D2:D50"; with no ColumnName, DataRange becomes empty and the flat path
                        // reads nothing.
                        Regex r = new Regex("[a-zA-Z]");
                        startRange = r.Replace(startRange, "");
                        endRange = r.Replace(endRange, "");

                        if (!string.IsNullOrEmpty(ColumnName))
                        {
                            DataRange = ColumnName + startRange + ":" + ColumnName + endRange;
                        }
                        else
                        {
                            DataRange = string.Empty;
                        }
                    }
                }

                if (isValidParentDefined())
                {
                    List<CPControl> parentCtrlsList = new List<CPControl>(m_ParentCtrlsList);
                    List<KeyValuePair<string, string>> parentColNameAndValList = new List<KeyValuePair<string, string>>();
                    fillItemStrHashForListGroup(excel_worksheet, parentCtrlsList, parentColNameAndValList);
                }
                else
                {
                    if (!string.IsNullOrEmpty(DataRange))
                    {
                        String startColName, endColName;
                        int startRowNum, endRowNum;
                        getRowAndColNumbersFromRange(DataRange, out startColName, out endColName, out startRowNum, out endRowNum);
                        readExcelAllCellValuesInSingleCallForRange(excel_worksheet,
                            ref startColName, ref endColName, ref startRowNum, ref endRowNum);

                        for (int i = startRowNum; i <= endRowNum; i++)
                        {
                            string curCell = ColumnName + i.ToString();
                            string cellValue = getCellValue(excel_worksheet, curCell);
                            cellValue = cellValue.Trim();

                            // Blanks and repeats are skipped here, keeping the first occurrence in
                            // row order.
                            if (!string.IsNullOrEmpty(cellValue) && m_ItemsList.IndexOf(cellValue) == -1)
                            {
                                m_ItemsList.Add(cellValue);
                            }
                                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the values of one range into strings. Equal endpoints, as in "A4:A4", take the
        /// single-cell path because Value2 is then a scalar. A range without a colon throws on
        /// cells[1], which the empty catch absorbs, so the list comes back empty; a failure part
        /// way keeps the values read before it.
        /// </summary>
        void readRangeFromExcelFile(string dataRange,
                        Microsoft.Office.Interop.Excel.Worksheet worksheet,
                        out List<string> retListStrings)
        {
            string[] cells = dataRange.Split(':');
            System.Array myvalues = null;
            Microsoft.Office.Interop.Excel.Range CellPosition = null;
            retListStrings = new List<String>();
            try
            {
                if (cells[0] == cells[1])
                {
                    CellPosition = worksheet.get_Range(cells[0]);
                    object val = CellPosition.Value2;
                    if (val != null)
                    {
                        retListStrings.Add(val.ToString());
                    }
                }
                else
                {
                    CellPosition = worksheet.get_Range(cells[0], cells[1]);
                    myvalues = (System.Array)CellPosition.Cells.Value2;
                    // Value2 is a 1-based 2D array here, and only column 1 is read, one value per
                    // row.
                    for (int i = 1; i <= myvalues.GetLength(0); i++)
                    {
                        object val = myvalues.GetValue(i, 1);
                        if (val != null)
                        {
                            retListStrings.Add(val.ToString());
                        }
                    }
                }
                if (CellPosition != null)
                {
                    Marshal.ReleaseComObject(CellPosition);
                }
            }
            catch
            {
            }
            finally
            {
                CellPosition = null;
                // Forcing a collection and waiting for finalizers makes the runtime release
                // unreferenced COM wrappers now rather than at a later collection.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        /// <summary>
        /// Opens SourcePath through the shared Excel instance and cached workbook, then fills items
        /// by one of three routes: list groups through fillItemStrHashForListGroupFromExcel,
        /// per-SubData ranges into each ParentItemData's set, or the whole DataRange into the flat
        /// item list. Errors are swallowed, leaving whatever was loaded.
        /// </summary>
        private void readExcelFile(List<KeyValuePair<String, ParentItemData>> listOfParentDataAndRange)
        {
            Workbook workbook = null;
            Sheets worksheets = null;
            Worksheet worksheet = null;
            try
            {
                if (!System.IO.File.Exists(SourcePath))
                    return;

                // Start Excel and get Application object.
                if (ExcelObj == null)
                {
                    // Created once and kept in a static field, so later reads in any instance
                    // reuse the same Excel process.
                    ExcelObj = new Microsoft.Office.Interop.Excel.ApplicationClass();
                }

                /*If you didn't success in creating the object!*/
                if (ExcelObj == null)
                {
                    MessageBox.Show("ERROR: EXCEL couldn't be started!");
                    return;
                }

                // The workbook comes from the static cache and stays open after this method; only
                // the sheet collection and the sheet are released below.
                workbook = getStoredExcelWorkbook(SourcePath);
                worksheets = workbook.Worksheets;
                worksheet = (Microsoft.Office.Interop.Excel.Worksheet)worksheets.get_Item(SheetIndex);
                if (m_ParentGB.IsListGroup)
                {
                    fillItemStrHashForListGroupFromExcel(worksheet);
                }
                else
                {
                    if (listOfParentDataAndRange != null)
                    {
                        foreach (KeyValuePair<string, ParentItemData> data in listOfParentDataAndRange)
                        {
                            // Parses keys of the form built in the constructor: for
                            // "Sheet2(A1:A5)", the text between index 5 and "(" is "2" and the
                            // text inside the parentheses is "A1:A5".
                            string rangekey = string.Copy(data.Key);
                            string itemStr = string.Empty;

                            if (rangekey.StartsWith("Sheet") && data.Value != null)
                            {
                                int startOpenBraceIndex = rangekey.IndexOf('(');
                                int closeBraceIndex = rangekey.IndexOf(')');
                                if (startOpenBraceIndex != -1 && closeBraceIndex != -1)
                                {
                                    if (closeBraceIndex > startOpenBraceIndex)
                                    {
                                        string sheetIndexStr = rangekey.Substring(5, startOpenBraceIndex - 5);
                                        // This overwrites the control's SheetIndex, so after the
                                        // loop it holds the sheet of the last SubData processed.
                                        SheetIndex = Convert.ToInt32(sheetIndexStr);

                                        if (SheetIndex > 0)
                                        {
                                            worksheet = (Microsoft.Office.Interop.Excel.Worksheet)worksheets.get_Item(SheetIndex);
                                            string rangeStr = rangekey.Substring(startOpenBraceIndex + 1, closeBraceIndex - startOpenBraceIndex - 1);
                                            // IndexOf(':') > 0 also rejects a range that starts
                                            // with the colon.
                                            if (rangeStr != string.Empty && rangeStr.IndexOf(':') > 0)
                                            {
                                                List<string> strList;
                                                readRangeFromExcelFile(rangeStr, worksheet, out strList);
                                                
                                                for (int i = 0; i < strList.Count; i++)
                                                {
                                                    data.Value.itemStrHash.Add(strList[i]);
                                                    
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        List<string> strList;
                        // Without SubData pairs, every non-null value from DataRange is added,
                        // repeats included.
                        readRangeFromExcelFile(DataRange, worksheet, out strList);
                        for (int i = 0; i < strList.Count; i++)
                        {
                            m_ItemsList.Add(strList[i]);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
                try
                {
                    // The finally block also runs after the early returns, when these references
                    // can still be null; the inner catch absorbs what ReleaseComObject throws
                    // then.
                    if (ExcelObj != null)
                    {
                        Marshal.ReleaseComObject(worksheets);
                        Marshal.ReleaseComObject(worksheet);
                    }
                }
                catch
                {
                }
                finally
                {
                    worksheets = null;
                    worksheet = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
        }

        /// <summary>
        /// Looks up a cell text by workbook path (compared case-insensitively), sheet index and
        /// address. Entries for the path whose stored write time differs from the file's current
        /// one are collected and removed on a miss; a hit returns at once, so stale entries met
        /// earlier in the scan stay until a later miss.
        /// </summary>
        public static bool isExcelValueCached(String excelPathString, int sheetIndex, String cellNumber, ref String textValue)
        {
            lock (lockObj)
            {
                int i = 0;
                List<int> listIndices = new List<int>();
                for (i = 0; i < storedExcelDataList.Count; i++)
                {
                    ExcelCachedData cachedExcelData = storedExcelDataList[i];
                    if (string.Compare(cachedExcelData.excelPathString, excelPathString, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        DateTime lastModified = System.IO.File.GetLastWriteTime(excelPathString);
                        if (lastModified != cachedExcelData.excelLastModified)
                        {
                            listIndices.Add(i);
                        }
                        else
                        {
                            if (sheetIndex == cachedExcelData.sheetIndex &&
                                cachedExcelData.cachedExcelRangeValues.ContainsKey(cellNumber))
                            {
                                textValue = cachedExcelData.cachedExcelRangeValues[cellNumber];
                                return true;
                            }
                        }
                    }
                }
                // Removing from the highest index down keeps the remaining collected indexes
                // valid.
                for (int indx = listIndices.Count - 1; indx >= 0; indx--)
                {
                    storedExcelDataList.RemoveAt(listIndices[indx]);
                }
                return false;
            }
        }

        /// <summary>
        /// Stores one cell text under path, sheet index and address, overwriting any earlier text
        /// for that address. A stale entry for the path has its values cleared and its time updated
        /// whatever its sheet, and is reused when its sheet matches. If nothing matches, a new
        /// entry is added with the file's current write time.
        /// </summary>
        public static void cacheExcelValue(String excelPathString, int sheetIndex, String cellNumber, String textValue)
        {
            lock (lockObj)
            {
                int idx = 0;
                Dictionary<string, string> matchingCachedValues = null;
                // Read once, before the scan, so every entry compared or created uses the same
                // time.
                DateTime lastModified = System.IO.File.GetLastWriteTime(excelPathString);
                for (idx = 0; idx < storedExcelDataList.Count; idx++)
                {
                    ExcelCachedData cachedExcelData = storedExcelDataList[idx];
                    if (string.Compare(cachedExcelData.excelPathString, excelPathString, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (lastModified != cachedExcelData.excelLastModified)
                        {
                            cachedExcelData.excelLastModified = lastModified;
                            cachedExcelData.cachedExcelRangeValues.Clear();
                            if (cachedExcelData.sheetIndex == sheetIndex)
                            {
                                matchingCachedValues = cachedExcelData.cachedExcelRangeValues;
                            }
                        }
                        else
                        {
                            if (cachedExcelData.sheetIndex == sheetIndex)
                            {
                                matchingCachedValues = cachedExcelData.cachedExcelRangeValues;
                                break;
                            }
                        }
                    }
                }
                if (matchingCachedValues == null)
                {
                    ExcelCachedData cachedExcelData = new ExcelCachedData();
                    cachedExcelData.excelPathString = excelPathString;
                    cachedExcelData.sheetIndex = sheetIndex;
                    cachedExcelData.excelLastModified = lastModified;
                    storedExcelDataList.Add(cachedExcelData);
                    matchingCachedValues = cachedExcelData.cachedExcelRangeValues;
                }
                if (matchingCachedValues != null)
                {
                    matchingCachedValues[cellNumber] = textValue;
                }
            }
        }

        /// <summary>
        /// Returns the workbook already opened for this path, compared case-insensitively, or opens
        /// it through ExcelObj and keeps it. ExcelObj must already exist, which readExcelFile
        /// ensures before calling.
        /// </summary>
        public static Microsoft.Office.Interop.Excel.Workbook getStoredExcelWorkbook(String excelPathString)
        {
            lock (lockObj)
            {
                bool bFound = false;
                foreach (ExcelCachedWorkbook cachedExcel in storedExcelCacheWorkbook)
                {
                    if (string.Compare(cachedExcel.excelPathString, excelPathString, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bFound = true;
                        return cachedExcel.storedWorkBook;
                    }
                }
                if (bFound == false)
                {
                    ExcelCachedWorkbook newExcelEntry = new ExcelCachedWorkbook();
                    newExcelEntry.excelPathString = excelPathString;
                    // Opened read-only (third argument true) and not added to the recent files
                    // list (AddToMru false).
                    newExcelEntry.storedWorkBook = ExcelObj.Workbooks.Open(excelPathString, 0, true, 5, "", "", true,
                            Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, false, null, null);
                    storedExcelCacheWorkbook.Add(newExcelEntry);
                    return newExcelEntry.storedWorkBook;
                }
                return null;
            }
        }
        /// <summary>
        /// Releases the COM reference of every cached workbook without calling Close on it, then
        /// empties the cache so the next getStoredExcelWorkbook opens the file again.
        /// </summary>
        public static void closeAllStoredExcelWorkbook()
        {
            lock (lockObj)
            {
                if (storedExcelCacheWorkbook.Count > 0)
                {
                    foreach (ExcelCachedWorkbook cachedExcel in storedExcelCacheWorkbook)
                    {
                        Marshal.ReleaseComObject(cachedExcel.storedWorkBook);
                        cachedExcel.storedWorkBook = null;
                    }
                    storedExcelCacheWorkbook.Clear();
                }
            }
        }
        /// <summary>
        /// Releases cached workbooks, quits Excel and drops the static reference, so the next
        /// readExcelFile starts a new instance. Errors are swallowed; if one occurs before the last
        /// step, ExcelObj keeps its old value.
        /// </summary>
        public static void excelRelease()
        {
            try
            {
                if (ExcelObj != null)
                {
                    closeAllStoredExcelWorkbook();
                    ExcelObj.Quit();
                    Marshal.ReleaseComObject(ExcelObj);
                    ExcelObj = null;
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// With parents and a matching selection key, replaces the item list with that key's set,
        /// in the set's enumeration order. Otherwise the list is returned unchanged, so it still
        /// holds the previous set or the flat items.
        /// </summary>
        public CPComboItemsList getItemsList()
        {
            if (ParentGroupBox != null && m_ParentCtrlsList.Count > 0)
            {
                string ParentKeyToLookup = getUniqueKeyFromParentCtrls();
                ParentItemData parentCBItemData;
                if (!string.IsNullOrEmpty(ParentKeyToLookup) &&
                    m_UniqueKeyToParentItemDataMap != null &&
                    m_UniqueKeyToParentItemDataMap.TryGetValue(ParentKeyToLookup, out parentCBItemData))
                {
                    m_ItemsList.Clear();
                    foreach (String item in parentCBItemData.itemStrHash)
                    {
                        m_ItemsList.Add(item);
                    }
                }
            }
            return m_ItemsList;
        }
        public bool Editable
        {
            get { return m_bEditable; }
            set { m_bEditable = value; }
        }
        public DataSourceType_e SourceType
        {
            get { return m_SrcType; }
            set { m_SrcType = value; }
        }
        public ControlModeComboBox_e CBMode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }
        public String DateFormat
        {
            get
            {
                return m_DateFormat;
            }
            set
            {
                m_DateFormat = value;
            }
        }
        public String SourcePath
        {
            get
            {
                return m_SrcPath;
            }
            set
            {
                m_SrcPath = value;
            }
        }
        /// <summary>
        /// fillItemStrHashForListGroupFromExcel rewrites this to the control's own column.
        /// </summary>
        public String DataRange
        {
            get
            {
                return m_Range;
            }
            set
            {
                m_Range = value;
            }
        }
        /// <summary>
        /// readExcelFile may change this to the sheet of a SubData range.
        /// </summary>
        public int SheetIndex
        {
            get
            {
                return m_SheetIndex;
            }
            set
            {
                m_SheetIndex = value;
            }
        }
        public String ColumnName
        {
            get
            {
                return m_ColName;
            }
            set
            {
                m_ColName = value;
            }
        }
        /// <summary>
        /// Exposes the keyed map itself; replacing it changes what getItemsList and dependent child
        /// combos find.
        /// </summary>
        public Dictionary<string, ParentItemData> UniqueKeyToParentItemDataMap
        {
            get { return m_UniqueKeyToParentItemDataMap; }
            set { m_UniqueKeyToParentItemDataMap = value; }
        }
    }
}
