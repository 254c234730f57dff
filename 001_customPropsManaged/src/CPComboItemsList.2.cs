using System;
using System.Collections.ObjectModel;

namespace customPropsManaged
{
    /// <summary>
    /// Derives from ObservableCollection so a bound selector refreshes on every add, remove or
    /// replace.
    /// </summary>
    public class CPComboItemsList : ObservableCollection<String>
    {
        public CPComboItemsList()
        {
        }
    }
}
