// Does the native host's part and no more: a parent window, a host interface for the stand-in in
// stubs/Module1.cs, a swCPropsInterface hosted in the window, and the template named on the command
// line handed over as the host's native string; then it runs the window.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace example
{
    /// <summary>
    /// The part of the parent window that the pane's child window fills.
    /// </summary>
    unsafe class PaneHost : HwndHost
    {
        const uint GW_CHILD = 5;

        [DllImport("user32.dll")]
        static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        readonly wfxCPropsInterface* m_host = (wfxCPropsInterface*)Marshal.AllocHGlobal(sizeof(wfxCPropsInterface));
        swCPropsInterface m_pane;

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            m_pane = new swCPropsInterface(m_host, hwndParent.Handle);
            return new HandleRef(this, GetWindow(hwndParent.Handle, GW_CHILD));
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            m_pane.Dispose();
        }

        /// <summary>
        /// The host's native string holds a pointer to the text.
        /// </summary>
        public void loadTemplate(string path)
        {
            fixed (char* text = path)
            {
                ATL.NativeString fileName;
                *(char**)&fileName = text;
                m_pane.loadNewTemplate(&fileName);
            }
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            PaneHost paneHost = new PaneHost();
            Window parent = new Window();
            parent.Title = "Custom properties";
            parent.Width = 320;
            parent.Height = 640;
            parent.Content = paneHost;
            parent.Loaded += delegate { paneHost.loadTemplate(System.IO.Path.GetFullPath(args[0])); };
            new Application().Run(parent);
        }
    }
}
