/*
 * Displays a message in a single text block; setText replaces the whole shown text with the string
 * it is given.
 */
using System.Windows;
using System.Windows.Controls;

namespace customPropsManaged
{
    /// <summary>
    /// Interaction logic for wpfCPMsgBoxCtrl.xaml
    /// </summary>
    public partial class wpfCPMsgBoxCtrl : UserControl
    {
        public wpfCPMsgBoxCtrl()
        {
            InitializeComponent();
        }

        public void setText(string txtIn)
        {
            TBCtrl.Text = txtIn;
        }
    }
}
