// Stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel), since Excel cannot run here.
// It holds only the members HGLAMerger calls and reads and writes the workbook file through
// ClosedXML. On Windows with Excel installed, the real interop assembly takes its place.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public bool DisplayAlerts { get; set; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public _Workbook Open(string filename)
        {
            return new _Workbook(new XLWorkbook(filename));
        }
    }

    public class _Workbook
    {
        readonly XLWorkbook _workbook;

        public _Workbook(XLWorkbook workbook)
        {
            _workbook = workbook;
            Sheets = new Sheets(workbook);
        }

        public Sheets Sheets { get; }

        public void Save()
        {
            _workbook.Save();
        }

        public void Close(bool saveChanges)
        {
            _workbook.Dispose();
        }
    }

    public class Sheets
    {
        readonly XLWorkbook _workbook;

        public Sheets(XLWorkbook workbook)
        {
            _workbook = workbook;
        }

        /// <summary>
        /// A name the workbook lacks throws, as the lookup in Excel fails.
        /// </summary>
        public Worksheet this[string name] => new Worksheet(_workbook.Worksheet(name));
    }

    public class Worksheet
    {
        public Worksheet(IXLWorksheet worksheet)
        {
            Cells = new Range(worksheet);
        }

        public Range Cells { get; }
    }

    /// <summary>
    /// The whole sheet's cells, as Worksheet.Cells gives them in Excel.
    /// </summary>
    public class Range
    {
        readonly IXLWorksheet _worksheet;

        public Range(IXLWorksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public void ClearContents()
        {
            _worksheet.Clear(XLClearOptions.Contents);
        }

        /// <summary>
        /// Strings are set as text and numbers as numbers; ClosedXML's Value would otherwise guess
        /// a type for a string, making "2024-01-02" a date and "TRUE" a boolean.
        /// </summary>
        public object this[int row, int column]
        {
            set
            {
                if (value is string text)
                {
                    _worksheet.Cell(row, column).SetValue(text);
                }
                else
                {
                    _worksheet.Cell(row, column).Value = value;
                }
            }
        }
    }
}

namespace HGLAMerger.System.Runtime.InteropServices
{
    /// <summary>
    /// Marshal.ReleaseComObject throws under Mono for anything that is not a real COM object, and
    /// the stand-in's objects hold no COM reference, so the program's own fully qualified calls
    /// bind here in this build and have nothing to release.
    /// </summary>
    public static class Marshal
    {
        public static int ReleaseComObject(object o)
        {
            return 0;
        }
    }
}
