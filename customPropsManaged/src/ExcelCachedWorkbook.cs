/*
 * Pairs a path string with an Excel interop Workbook object; the constructor sets neither field,
 * so both start null.
 */
using Microsoft.Office.Interop.Excel;
using System.Windows;


namespace customPropsManaged {
    public class ExcelCachedWorkbook {
        public string excelPathString;
        public Workbook storedWorkBook;

        public ExcelCachedWorkbook() {
        }
    }
}
