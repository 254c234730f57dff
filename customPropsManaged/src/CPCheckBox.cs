/*
 * Builds a checkbox control from an XML node. It reads the values to write when the box is checked
 * or unchecked from the node's attributes, and it creates a CPChildControl for every child node
 * under the checkbox.
 */
using System.Collections.Generic;
using System.Xml;

namespace customPropsManaged
{
    public class CPCheckBox : CPControl
    {
        public CPCheckBox(CPGroupBox parentGB, XmlNode nodeIn)
            : base(parentGB, nodeIn)
        {
            // Attributes other than the two value names are skipped here; the base constructor
            // gets the same node first.
            foreach (XmlAttribute attr in nodeIn.Attributes)
            {
                switch (attr.LocalName)
                {
                    case "PropValueChecked":
                        PropValueChecked = attr.Value;
                        break;
                    case "PropValueUnchecked":
                        PropValueUnchecked = attr.Value;
                        break;
                    default:
                        break;
                }
            }

            if (nodeIn.HasChildNodes)
            {
                foreach (XmlNode childNode in nodeIn.ChildNodes)
                {
                    // The object is created only for what its constructor does: it adds itself to
                    // the active layout's child-control list. -1 is passed as the item ID because
                    // the child hangs off the checkbox, not off a list item.
                    CPChildControl childCtrl = new CPChildControl(parentGB, this, childNode, -1);
                }
            }
        }

        /// <summary>
        /// Returns the base list followed by the checked value and then the unchecked value. Either
        /// value is an empty string when its attribute was absent.
        /// </summary>
        public override List<string> getListOfItemsInControl()
        {
            List<string> ret = base.getListOfItemsInControl();
            ret.Add(m_PropValueChecked);
            ret.Add(m_PropValueUnchecked);
            return ret;
        }

        public string PropValueUnchecked
        {
            get { return m_PropValueUnchecked; }
            set { m_PropValueUnchecked = value; }
        }

        public string PropValueChecked
        {
            get { return m_PropValueChecked; }
            set { m_PropValueChecked = value; }
        }

        private string m_PropValueUnchecked = string.Empty;
        private string m_PropValueChecked = string.Empty;
    }
}
