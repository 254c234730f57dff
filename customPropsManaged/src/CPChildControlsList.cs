using System.Collections.ObjectModel;

namespace customPropsManaged
{
    /// <summary>
    /// The child controls of a page layout, kept in the order they register while the template is
    /// read.
    /// </summary>
    public class CPChildControlsList : Collection<CPChildControl>
    {

    }
}
