/*
 * Holds a workbook path, its modification time, a sheet index that starts at 1, and string values
 * cached by key.
 */
using System;

namespace customPropsManaged
{
    public class ExcelCachedData
    {
        public string excelPathString;
        public DateTime excelLastModified;
        public int sheetIndex = 1;
        public System.Collections.Generic.Dictionary<string, string> cachedExcelRangeValues= 
            new System.Collections.Generic.Dictionary<string, string>();
    }
}
