/*
 * Describes a control that is shown or hidden depending on a parent control. The constructor adds
 * itself to the child-control list of the sheet's active layout. It then records the target
 * property name and builds a condition string in the form "parentPropName=Checked" or
 * "parentPropName=UnChecked".
 */
using System.Xml;

namespace customPropsManaged
{
	public class CPChildControl
	{
		public CPChildControl(CPGroupBox parentGB, CPControl parentCtrl, XmlNode nodeIn, int itemIdIn)
		{
            m_parentGB = parentGB;
            m_parentItemID = itemIdIn;

            // The list comes from whichever layout the sheet currently treats as active, so the
            // sheet's context and mode must already be set when this runs.
            wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
            CPChildControlsList ccl = sheet.getCurrentChildControlsList();
            if (ccl != null)
            {
                ccl.Add(this);
            }
            else
            {
                // With no active layout the object is not registered anywhere, and it keeps an
                // empty target name and an empty condition.
                return;
            }

            // Attributes is null for non-element nodes such as comments or text.
            XmlAttributeCollection attrs = nodeIn.Attributes;
            if (attrs != null)
            {
                // If PropName is missing, TargetPropName stays an empty string.
                if (attrs["PropName"] != null)
                    m_TargetCtrlPropName = attrs["PropName"].Value;
                // Any other Visibility value, or none, yields UnChecked. Example: parent PropName
                // "Finish" with "IsChecked=true" gives "Finish=Checked".
                if (attrs["Visibility"] != null && attrs["Visibility"].Value.Equals("IsChecked=true"))
                    Condition = parentCtrl.PropName + "=Checked";
                else
                    Condition = parentCtrl.PropName + "=UnChecked";
            }

		}
        public string TargetPropName
        {
            get { return m_TargetCtrlPropName; }
            set { m_TargetCtrlPropName = value; }
        }

        public int ParentItemID
        {
            get { return m_parentItemID; }
            set { m_parentItemID = value; }
        }

        public string Condition
        {
            get { return m_condition; }
            set { m_condition = value; }
        }
        private CPGroupBox m_parentGB;
        private string m_TargetCtrlPropName = "";  
        private int m_parentItemID = -1;
        private string m_condition = "";
	}
}
