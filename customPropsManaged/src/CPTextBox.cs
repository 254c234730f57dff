/*
 * Adds text-box settings to the shared control model: a date format, read-only text and a mode,
 * all read from the attributes after the base constructor has run.
 */
using System.Xml;

namespace customPropsManaged
{
    class CPTextBox : CPControl
    {
        public enum ControlModeTextBox_e
        {
            None,
            Text,
            SWProperty,
            YesNo
        }

        public CPTextBox(CPGroupBox parentGB, XmlNode nodeIn)
            :base(parentGB, nodeIn)
        {
            // Process Attributes

            foreach (XmlAttribute attr in nodeIn.Attributes)
            {
                string aname = attr.LocalName;

                switch (aname)
                {
                    case "DateFormat":
                        DateFormat = attr.Value;
                        break;
                    case "Mode":
                        switch (attr.Value)
                        {
                            case "Text": TBMode = ControlModeTextBox_e.Text; break;
                            // LinkedTo copies PropVal, which the base constructor already filled
                            // from DefaultValue, so the linked property is the default value's
                            // text.
                            case "SWProperty": TBMode = ControlModeTextBox_e.SWProperty; LinkedTo = PropVal; break;
                            case "Yes/No": TBMode = ControlModeTextBox_e.YesNo; break;
                            // Unknown Mode values fall back to Text; with no Mode attribute the
                            // mode stays None.
                            default: TBMode = ControlModeTextBox_e.Text; break;
                        }
                        break;
                    case "ReadOnly":
                        ReadOnly = attr.Value.ToString();
                        break;
                }
            }
        }

        public string DateFormat
        {
            get { return m_DateFormat; }
            set { m_DateFormat = value; }
        }


        public ControlModeTextBox_e TBMode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }

        // Members
        private ControlModeTextBox_e m_Mode;
        string m_DateFormat = string.Empty;
    }
}
