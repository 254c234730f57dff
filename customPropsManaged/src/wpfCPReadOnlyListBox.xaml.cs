/*
 * Holds the names of all open documents for a read-only list box. The collection is the Data
 * object of the ObjectDataProvider resource named "ItemsCollection", and the constructor appends
 * every name the session interface returns. The setupTooltip methods of the property controls read
 * a CPListBoxItemsList through the sheet's DocsListBox.ItemsList and pair each name by index with
 * a property value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace customPropsManaged
{
    /// <summary>
    /// ObservableCollection raises a change notification on each Add, so anything bound to it sees
    /// names as they are appended.
    /// </summary>
    public class CPListBoxItemsList : ObservableCollection<string>
    { }
    /// <summary>
    /// Interaction logic for wpfCPReadOnlyListBox.xaml
    /// </summary>
    public partial class wpfCPReadOnlyListBox : UserControl
    {
        public CPListBoxItemsList m_itemsList;

        public wpfCPReadOnlyListBox()
        {
            InitializeComponent();
            ObjectDataProvider dataProvider = this.Resources["ItemsCollection"] as ObjectDataProvider;
            if (dataProvider != null)
            {
                ItemsList = (CPListBoxItemsList)dataProvider.Data;
            }
            var CPropsSheetPage = customPropsSheetCreator.getSheet();
            if (CPropsSheetPage != null)
            {
                List<string> allOpenDocs = new List<string>();
                // getAllDocNames fills the passed list; the names are then appended, in the order
                // returned, after any items already in the collection.
                CPropsSheetPage.SwSessionInterface.getAllDocNames(allOpenDocs);
                foreach (string doc in allOpenDocs)
                {
                    m_itemsList.Add(doc);
                }
            }
        }

        public CPListBoxItemsList ItemsList
        {
            get { return m_itemsList; }
            set { m_itemsList = value; }
        }

    }
}
