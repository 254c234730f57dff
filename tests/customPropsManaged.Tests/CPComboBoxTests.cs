/*
 * Tests check how CPComboBox caches spreadsheet cell values and turns column letters into numbers.
 * Each cached value is keyed by file path, sheet number and cell name, and is kept only while the
 * file's last write time is unchanged. The tests change that time to show stale cells being
 * refused and removed.
 */
using System;
using System.IO;
using customPropsManaged;
using Xunit;

namespace customPropsManaged.Tests
{
    /// <summary>
    /// The spreadsheet cell cache and column names that list combos rest on. The cache is static, so
    /// each test caches under a file of its own.
    /// </summary>
    public class CPComboBoxTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file with a unique name, and xUnit builds a new
        /// instance for each test, so no two tests share a cache key.
        /// </summary>
        readonly string m_path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(m_path);
        }

        void touchFile()
        {
            // Moving the time a full minute forward makes the timestamp differ even when the cell
            // was cached in the same clock tick.
            File.SetLastWriteTime(m_path, File.GetLastWriteTime(m_path).AddMinutes(1));
        }

        [Fact]
        public void cachedCellIsFoundForItsFileAndSheetOnly()
        {
            CPComboBox.cacheExcelValue(m_path, 1, "B4", "Steel");

            string value = string.Empty;
            Assert.True(CPComboBox.isExcelValueCached(m_path, 1, "B4", ref value));
            Assert.Equal("Steel", value);
            // A match needs the same sheet number as well as the same cell name.
            Assert.False(CPComboBox.isExcelValueCached(m_path, 2, "B4", ref value));
            Assert.False(CPComboBox.isExcelValueCached(m_path, 1, "B5", ref value));
        }

        [Fact]
        public void cachedCellOfAChangedFileIsNotReturnedAndIsDropped()
        {
            CPComboBox.cacheExcelValue(m_path, 1, "B4", "Steel");
            touchFile();

            string value = string.Empty;
            Assert.False(CPComboBox.isExcelValueCached(m_path, 1, "B4", ref value));
            // The failed lookup also removes the stale entries from the static list.
            Assert.DoesNotContain(CPComboBox.storedExcelDataList, data => data.excelPathString == m_path);
        }

        [Fact]
        public void cachingIntoAChangedFileClearsItsOldCells()
        {
            CPComboBox.cacheExcelValue(m_path, 1, "B4", "Steel");
            CPComboBox.cacheExcelValue(m_path, 1, "B5", "Brass");
            touchFile();
            CPComboBox.cacheExcelValue(m_path, 1, "B4", "Aluminium");

            string value = string.Empty;
            // Caching any cell after the change drops every older cell of that file, including
            // ones not written again.
            Assert.False(CPComboBox.isExcelValueCached(m_path, 1, "B5", ref value));
            Assert.True(CPComboBox.isExcelValueCached(m_path, 1, "B4", ref value));
            Assert.Equal("Aluminium", value);
        }

        [Fact]
        public void columnLettersGiveOneBasedColumnNumbers()
        {
            Assert.Equal(1, CPComboBox.excelColumnNameToNumber("A"));
            Assert.Equal(26, CPComboBox.excelColumnNameToNumber("Z"));
            // The letters count in base 26 with digits 1 to 26, so AB is 1×26 + 2 = 28.
            Assert.Equal(28, CPComboBox.excelColumnNameToNumber("AB"));
        }

        [Fact]
        public void emptyColumnNameIsRejected()
        {
            // An empty name throws ArgumentNullException rather than returning zero.
            Assert.Throws<ArgumentNullException>(() => CPComboBox.excelColumnNameToNumber(""));
        }
    }
}
