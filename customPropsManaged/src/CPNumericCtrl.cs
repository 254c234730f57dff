/*
 * A numeric control model that reads only the attributes shared by all controls.
 */
using System.Xml;

namespace customPropsManaged
{
    public class CPNumericCtrl : CPControl
    {
        public CPNumericCtrl(CPGroupBox parentGB, XmlNode nodeIn)
            :base(parentGB, nodeIn)
        {

        }
    }
}
