/*
 * A plain ordered collection of control models, kept in XML order.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace customPropsManaged
{
    public class CPControlsList :  Collection<CPControl>
    {

    }
}
