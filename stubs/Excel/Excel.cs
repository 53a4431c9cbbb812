// Stand-in for Excel's interop assembly: Excel is a host program and there is no COM here.
// It holds only the members that CommissionReview calls, keeps the cells that are written
// in a ClosedXML workbook, and SaveAs writes that workbook to a real .xlsx file. There is
// no window for Visible to show.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class Application
    {
        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Add()
        {
            return new Workbook();
        }

        public void Close()
        {
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook workbook = new XLWorkbook();

        public Workbook()
        {
            workbook.AddWorksheet("Sheet1");
        }

        public Sheets Sheets => new Sheets(workbook.Worksheets);

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
                           object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
                           object ConflictResolution, object AddToMru, object TextCodepage,
                           object TextVisualLayout, object Local)
        {
            workbook.SaveAs(Filename.ToString());
        }
    }

    public class Sheets
    {
        private readonly IXLWorksheets worksheets;

        internal Sheets(IXLWorksheets worksheets)
        {
            this.worksheets = worksheets;
        }

        // Sheets are numbered from 1, as in Excel.
        public object this[object Index] => new Worksheet(worksheets.Worksheet(Convert.ToInt32(Index)));
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet worksheet)
        {
            Cells = new Range(worksheet.AsRange());
        }

        public Range Cells { get; }
    }

    public class Range
    {
        private readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
        }

        // Cells[row, column]: the cell at that row and column letter.
        public object this[object RowIndex, object ColumnIndex] =>
            new Range(range.Cell(Convert.ToInt32(RowIndex), ColumnIndex.ToString()).AsRange());

        public object Value
        {
            set { range.Value = value; }
        }
    }
}
