using System.Globalization;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace HGLAMerger
{
    partial class HGLAResultMerger
    {
        /// <summary>
        /// Does what pasting the CSV into the sheet would: the old contents go first so a longer
        /// earlier run leaves no stale rows, and numeric fields go in as numbers so the workbook's
        /// formulas can use them.
        /// </summary>
        void UpdateExcelWorksheetWithCSVData(Excel.Worksheet worksheet, string csvFile)
        {
            Excel.Range cells = worksheet.Cells;
            cells.ClearContents();

            string[] lines = File.ReadAllLines(csvFile);
            for (int row = 0; row < lines.Length; row++)
            {
                string[] fields = lines[row].Split(',');
                for (int column = 0; column < fields.Length; column++)
                {
                    double number;
                    if (double.TryParse(fields[column], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        cells[row + 1, column + 1] = number;
                    }
                    else
                    {
                        cells[row + 1, column + 1] = fields[column];
                    }
                }
            }

            System.Runtime.InteropServices.Marshal.ReleaseComObject(cells);
        }
    }
}
