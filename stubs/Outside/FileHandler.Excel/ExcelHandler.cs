// Stand-in for the outside Excel file handler (FileHandler.Excel.ExcelHandler): writes a table as
// one sheet of an .xlsx file through the ClosedXML package.
using System.Data;
using ClosedXML.Excel;

namespace FileHandler.Excel
{
    public static class ExcelHandler
    {
        public static void ToExcel(DataTable table, string path, string sheetName)
        {
            using (var workbook = new XLWorkbook())
            {
                workbook.Worksheets.Add(table, sheetName);
                workbook.SaveAs(path);
            }
        }
    }
}
