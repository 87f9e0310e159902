/*
 * Exports two ConnectionList items through ExcelOut with a four-column header map, then reopens
 * the .xls with NPOI's HSSFWorkbook. It checks the header row, one row per item in list order, and
 * that nothing follows the last item.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace NetworkSettings.Tests
{
    public class ExcelOutTests
    {
        [Fact]
        public void ExportToExcelWritesHeaderAndOneRowPerDevice()
        {
            // The same Field map as Button_Click_6 (导出列表)
            Dictionary<string, string> Field = new Dictionary<string, string>();
            Field.Add("Mac", "MAC地址(唯一)");
            Field.Add("Ip", "IP地址");
            Field.Add("Name", "设备名称");
            Field.Add("Banben", "版本号");
            // The second item's null Banben checks how a null property is written: the cell must
            // exist, read as an empty string and have type Blank.
            List<ConnectionList> Conlist = new List<ConnectionList>
            {
                new ConnectionList { Mac = "0A0B0C0D0E0F", Ip = "10.0.0.5", Name = "Module1", Banben = "V1.0" },
                new ConnectionList { Mac = "112233445566", Ip = "10.0.0.6", Name = "Module2", Banben = null },
            };
            // A random temp name keeps repeated or parallel runs from clashing, and the finally
            // block deletes the file even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");
            try
            {
                new ExcelOut<ConnectionList>().ExportToExcel(Conlist, Field, path);

                ISheet sheet;
                using (FileStream fs = File.OpenRead(path))
                {
                    sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                }
                Assert.Equal(new[] { "MAC地址(唯一)", "IP地址", "设备名称", "版本号" }, Cells(sheet.GetRow(0)));
                Assert.Equal(new[] { "0A0B0C0D0E0F", "10.0.0.5", "Module1", "V1.0" }, Cells(sheet.GetRow(1)));
                Assert.Equal(new[] { "112233445566", "10.0.0.6", "Module2", "" }, Cells(sheet.GetRow(2)));
                Assert.Equal(CellType.Blank, sheet.GetRow(2).GetCell(3).CellType);
                Assert.Null(sheet.GetRow(3));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Reads cells 0 to 3 as text, so every checked row must hold all four columns.
        /// </summary>
        private static string[] Cells(IRow row)
        {
            string[] cells = new string[4];
            for (int i = 0; i < 4; i++)
            {
                cells[i] = row.GetCell(i).StringCellValue;
            }
            return cells;
        }
    }
}
