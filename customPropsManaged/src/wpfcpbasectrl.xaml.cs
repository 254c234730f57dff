/*
 * Base user control for one property editor on the sheet, holding its CPControl, an initialization
 * flag and a list of property values. Derived controls override getSelectedItem and GetPropValue,
 * whose base versions return an empty string.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace customPropsManaged
{
    public class wpfCPBaseCtrl : System.Windows.Controls.UserControl
    {
         public CPControl m_BaseCtrl;
         public wpfCPBaseCtrl()
         {
         }
         /// <summary>
         /// Derived controls' event handlers return early while this is false, so set it only after
         /// the control is filled.
         /// </summary>
         private bool m_bInited = false;
         public bool Inited
         {
             set { m_bInited = value; }
             get { return m_bInited; }
         }

        public CPControl BaseControl
        {
            get
            {
                return m_BaseCtrl;
            }
            set
            {
                m_BaseCtrl = value;
            }
        }

         /// <summary>
         /// Null until assigned; the text box pairs each entry by index with the sheet's document
         /// list when it builds its tooltip.
         /// </summary>
         private List<string> m_propVals = null;
         public List<string> PropList
         {
             get { return m_propVals; }
             set { m_propVals = value; }
         }
         public virtual string getSelectedItem()
        {
            return string.Empty;
        }
         public virtual string GetPropValue()
         {
             return "";
         }

    }
}
