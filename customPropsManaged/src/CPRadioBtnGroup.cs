/*
 * Models a radio button group from the Data/Item children of a Control node. The first item's
 * label and value go into the inherited Label and PropVal, and later items go into two parallel
 * lists; the get and set methods map a 1-based item number onto that split. The group caption
 * keeps the Label that the base read from the Control node before item 1 replaces it. Each item's
 * own child nodes become CPChildControl objects tagged with the item's number.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace customPropsManaged
{
    /// <summary>
    /// An observable list of strings, with no members of its own.
    /// </summary>
    public class CPRadioButtonList : ObservableCollection<string>
    {
        public CPRadioButtonList() { }
    }
    public class CPRadioBtnGroup : CPControl
    {
        public CPRadioBtnGroup(CPGroupBox parentGB, XmlNode nodeIn)
            : base(parentGB, nodeIn)
        {
            // we'll set the label to the default selection's display label which
            // looks properly nested this way
            m_Caption = Label;

            if (nodeIn.HasChildNodes)
            {
                XmlNodeList nlist = nodeIn.SelectNodes("./Data/Item");
                // NumRadios counts all items including the first; with no child nodes it stays at
                // the default 1.
                NumRadios = nlist.Count;

                for (int i = 1; i <= NumRadios; i++)
                {
                    XmlNode cn = nlist[i - 1];
                    if (cn != null)
                    {
                        // Unlike later items, the first must have both Label and PropValue
                        // attributes, since they are read without a null check.
                        if (i == 1)
                        {
                            // The 1st item will be used to set group's label & property.
                            Label = cn.Attributes["Label"].Value;
                            PropVal = cn.Attributes["PropValue"].Value;

                            processChildControlNodes(parentGB, cn, i);
                        }
                        else
                        {
                            string label = "";
                            string strPropValue = "";

                            if (cn.Attributes["Label"] != null)
                            {
                                label = cn.Attributes["Label"].Value;
                            }

                            if (cn.Attributes["PropValue"] != null)
                            {
                                strPropValue = cn.Attributes["PropValue"].Value;
                            }
                            // Both lists get an entry for every item, "" for a missing attribute,
                            // so the same index reads an item's label and its value.
                            m_LabelList.Add(label);
                            m_PropValList.Add(strPropValue);

                            processChildControlNodes(parentGB, cn, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes every child node of one item, with the item's 1-based number, to a new
        /// CPChildControl together with the parent group and this radio group.
        /// </summary>
        void processChildControlNodes(CPGroupBox parentGB, XmlNode nodeIn, int id)
        {
            if (nodeIn.HasChildNodes)
            {
                foreach (XmlNode node in nodeIn.ChildNodes)
                {
                    CPChildControl cctrl = new CPChildControl(parentGB, this, node, id);
                }
            }
        }

        /// <summary>
        /// Labels come back in item order, first item and then the list, so list index k is item
        /// k+1.
        /// </summary>
        public override List<string> getListOfItemsInControl()
        {
            List<string> listOfItems = base.getListOfItemsInControl();
            listOfItems.Add(Label);
            listOfItems.AddRange(m_LabelList);
            return listOfItems;
        }

        /// <summary>
        /// Item 1 reads Label and any item i above 1 reads m_LabelList[i-2]; numbers outside 1 to
        /// Count+1 give an empty string. For example, items A, B and C give Label A and the list
        /// [B, C], so getLabel(3) is C and getLabel(4) is empty.
        /// </summary>
        public string getLabel(int i)
        {
            if (i <= (m_LabelList.Count + 1) && i >= 1)
            {
                if (i == 1)
                    return Label;
                else
                    return m_LabelList[i - 2];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Numbers out of range are ignored without error; the 1-based mapping is the same as in
        /// getLabel.
        /// </summary>
        public void setLabel(int i, string label)
        {
            if (i <= (m_LabelList.Count + 1) && i >= 1)
            {
                if (i == 1)
                    Label = label;
                else
                    m_LabelList[i - 2] = label;
            }
        }

        public string getPropValue(int i)
        {
            // The value list has one entry per label, so the label count bounds both.
            if (i <= (m_LabelList.Count + 1) && i >= 1)
            {
                if (i == 1)
                    return PropVal;
                else
                    return m_PropValList[i - 2];
            }
            else
                return string.Empty;
        }

        public void setPropValue(int i, string propValue)
        {
            if (i <= (m_LabelList.Count + 1) && i >= 1)
            {
                if (i == 1)
                    PropVal = propValue;
                else
                    m_PropValList[i - 2] = propValue;
            }
        }

        public int NumRadios
        {
            get { return m_NumRadios; }
            set { m_NumRadios = value; }
        }

        public string RadioGroupCaption
        {
            get { return m_Caption; }
            set
            {
                m_Caption = value;
            }
        }

        int m_NumRadios = 1;
        List<string> m_LabelList = new List<string>();
        List<string> m_PropValList = new List<string>();
        string m_Caption = string.Empty;
    }
}
