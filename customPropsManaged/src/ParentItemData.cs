/*
 * Holds ordered pairs of control and value, plus a set of item strings.
 */
using System.Collections.Generic;

namespace customPropsManaged
{
    public class ParentItemData
    {
        public List<KeyValuePair<CPControl, string>> headerAndValueList = new List<KeyValuePair<CPControl,string>>();
        public HashSet<string> itemStrHash = new HashSet<string>();
    }
}
