using System;
using Microsoft.Samples.KMoore.WPFSamples.DateControls;
using DatePicker = Microsoft.Samples.KMoore.WPFSamples.DateControls.DatePicker;

using System.Windows;
using System.Windows.Controls;

/*
 * DatePicker Modification Notes. This is the date picker control (DLL) provided by MSFT's sample code. We're modifying it here so that it behaves like we wish. 
 * The change log is as follows: 
 * - added m_container: stores the parent custom property's wpf wrapper (actually a DatePicker UI Control)
 * - added override: relayTextChanged(...)
 * - added override: OnDateSelectionChanged(...)
 * 
 */

namespace customPropsManaged
{
    /// <summary>
    /// DatePicker subclass that stops a single edit from reloading properties twice.
    /// </summary>
    public class swDatePicker : DatePicker
    {
        public wpfCPDateTimeCtrl m_container;
        bool m_bSelBeingChanged;
        bool m_bAskForLW;
                
        public override void relayTextChanged(Object sender, TextChangedEventArgs e)
        {
            if (m_container != null)
            {
                if (!m_container.Inited)
                    return;

                // Only text typed into the focused box triggers a reload; text set from code does
                // not.
                if (((TextBox)sender).IsFocused)
                {
                    wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
                    if (sheet != null)
                    {
                        if (!m_bSelBeingChanged)
                        {
                            sheet.getActivePageLayout().checkIfLWAndReloadProps(m_container);
                            m_bAskForLW = false;
                        }
                        else
                            m_bAskForLW = true;
                    }
                }
            }
        }

        public override void OnDateSelectionChanged(Object sender, DateSelectionChangedEventArgs e)
        {    
            m_bAskForLW = false; // we don't set m_bAskForLW = true here as we'd like to know if we called "checkIFLWAndReloadProps()" in "relayTextChanged".

            // The base handler updates the text, which calls relayTextChanged; this flag makes
            // that call defer its reload.
            m_bSelBeingChanged = true;// to avoid double calls to checkIFLWAndReloadProps() in combination with "relayTextChanged".
            base.OnDateSelectionChanged(sender, e);
            m_bSelBeingChanged = false; // to avoid double calls to checkIFLWAndReloadProps() in combination with "relayTextChanged".

            // Reloads here only if the text change came from the focused box during the selection.
            if (m_bAskForLW)
            {
                wpfCustomPropsSheet sheet = customPropsSheetCreator.getSheet();
                if (sheet != null)
                {
                    sheet.getActivePageLayout().checkIfLWAndReloadProps(m_container);
                }
            }
            
            m_bAskForLW = false;
        }
    }
}
