/*
 * Copies two CSV result files, and a third when present, from the current working directory into
 * named worksheets of an Excel macro workbook through COM interop, then saves it. The constructor
 * builds the four paths, logs them and throws if the workbook or either required CSV is missing.
 * UpdateWorkbook then opens Excel, hands each CSV with its sheet to
 * UpdateExcelWorksheetWithCSVData and saves. Its finally block closes the workbook, quits Excel
 * and releases the COM objects.
 */
using System;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace HGLAMerger
{
    partial class HGLAResultMerger
    {

        /// <summary>
        /// Absolute paths, set once by the constructor and only read afterwards.
        /// </summary>
        string _resultsSummary;
        string _resultsDetailed;
        string _resultsNodeForcePos;
        string _resultsPlot;


        public HGLAResultMerger()
        {
            string curDir = Directory.GetCurrentDirectory();
            // Paths are joined with a backslash, so a working directory of C:\run gives
            // C:\run\hgla_analysis.xlsm.
            _resultsPlot = curDir + "\\hgla_analysis.xlsm";
            _resultsDetailed = curDir + "\\hgla_detailed.csv";
            _resultsSummary = curDir + "\\hgla_summary.csv";
            _resultsNodeForcePos = curDir + "\\hgla_nodeForcePositions.csv";

            LogMessage("Excel workbook: " + _resultsPlot);
            LogMessage("Detailed input: " + _resultsDetailed);
            LogMessage("Summary input:  " + _resultsSummary);
            // The node force file is optional; it is only logged here and checked again in
            // UpdateWorkbook.
            if (File.Exists(_resultsNodeForcePos))
            {
                LogMessage("Node Force Pos input:  " + _resultsNodeForcePos);
            }
            else
            {
                LogMessage("Node force position data (hgla_nodeForcePositions.csv) file not found");
            }


            // The check comes after the logging, so the expected paths are printed even when this
            // throws.
            if (!File.Exists(_resultsPlot) || !File.Exists(_resultsDetailed) || !File.Exists(_resultsSummary))
            {
                throw new FileNotFoundException("Input files not found");
            }

            // Sometimes git uses strange permissions. Reset these:
            File.SetAttributes(_resultsPlot, ~FileAttributes.ReadOnly & File.GetAttributes(_resultsPlot));
        }

        public void UpdateWorkbook()
        {
            // Open the workbook          
            var excelApp = new Excel.Application();
            Excel.Workbooks workbooks = excelApp.Workbooks;
            Excel._Workbook workbook = workbooks.Open(_resultsPlot);
            try
            {
                // Stops Excel dialogs from blocking an unattended run during the save and close.
                excelApp.DisplayAlerts = false;

                Excel.Sheets sheets = workbook.Sheets;
                // Sheet names must match the workbook tabs exactly; a missing name throws, and the
                // finally block still runs.
                Excel.Worksheet detailedWorksheet = sheets["1.Paste hgla detailed.csv here!"];
                Excel.Worksheet summaryWorksheet = sheets["2. Paste hgla_summary.csv here!"];
                // Looked up even when the optional CSV is absent, so this tab must exist in every
                // workbook.
                Excel.Worksheet nodeForcePosWorksheet = sheets["4. Paste hgla_nodePositions.csv"];

                LogMessage("Updating detailed data...");
                UpdateExcelWorksheetWithCSVData(detailedWorksheet, _resultsDetailed);
                LogMessage("Updating summary data....");
                UpdateExcelWorksheetWithCSVData(summaryWorksheet, _resultsSummary);

                if (File.Exists(_resultsNodeForcePos))
                {
                    LogMessage("Updating node force position data....");
                    UpdateExcelWorksheetWithCSVData(nodeForcePosWorksheet, _resultsNodeForcePos);
                }
                else
                {
                    LogMessage("Node force position data (hgla_nodeForcePositions.csv) file not found");
                }

                LogMessage("Done.");

                // Saving before the finally block means Close(false) there discards nothing from a
                // successful run.
                workbook.Save();

                System.Runtime.InteropServices.Marshal.ReleaseComObject(nodeForcePosWorksheet);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(summaryWorksheet);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(detailedWorksheet);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sheets);
            }
            finally
            {
                // Also reached when a sheet lookup or an import throws, so the workbook is closed
                // unsaved and Excel quits instead of staying open in the background.
                workbook.Close(false);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(workbooks);

                // Clean up
                excelApp.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                // Collecting and waiting for finalizers clears the remaining COM wrappers so the
                // Excel process can exit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            // Only reached when nothing threw; otherwise the exception goes on to the caller.
            LogMessage("Excel workbook saved ok. Exiting.");
        }

        void LogMessage(string msg)
        {
            Console.Out.WriteLine("   > " + msg);
        }

        void LogError(string msg)
        {
            Console.Error.WriteLine("   !!! " + msg);
        }
    }
}
