/*
 * Holds strings in a list that raises change notifications whenever items are added, removed or
 * replaced.
 */
using System.Collections.ObjectModel;


namespace customPropsManaged {
    public class CPComboItemsList : ObservableCollection<string>
    {
        public CPComboItemsList() : base()
        {
        }
    }
}
