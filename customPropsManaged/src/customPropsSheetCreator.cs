namespace customPropsManaged
{
    /// <summary>
    /// Keeps the one properties sheet; every class reaches it through getSheet().
    /// </summary>
    public static class customPropsSheetCreator
    {
        private static wpfCustomPropsSheet s_sheet;

        /// <summary>
        /// Null until createSheet has run.
        /// </summary>
        public static wpfCustomPropsSheet getSheet()
        {
            return s_sheet;
        }

        public static wpfCustomPropsSheet createSheet(ISwSession session)
        {
            s_sheet = new wpfCustomPropsSheet();
            s_sheet.SwSessionInterface = session;
            return s_sheet;
        }
    }
}
