/*
 * Writes a list of objects to an .xls sheet with NPOI, and can also map DataTable rows back onto
 * new objects, matching names to public properties by reflection in both directions. The export
 * uses the Field dictionary twice: its values become the headers and its keys become the
 * properties. Keys and values enumerate in the same order, so each header sits above its own data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace NetworkSettings
{
    public class ExcelOut<T> where T : new()
    {
        /// <summary>
        /// 导出Excel：首行为Field的列名，之后每项一行，单元格为Field的键所指属性的值（null为空单元格）
        /// </summary>
        /// <param name="list">数据</param>
        /// <param name="Field">属性名称 -> 列名</param>
        /// <param name="filePath">文件路径（.xls）</param>
        public void ExportToExcel(List<T> list, Dictionary<string, string> Field, string filePath)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            IRow header = sheet.CreateRow(0);
            int col = 0;
            foreach (string name in Field.Values)
            {
                header.CreateCell(col++).SetCellValue(name);
            }
            // A key that names no property of T gives null here, and the GetValue call below then
            // throws.
            List<PropertyInfo> propertys = Field.Keys.Select(key => typeof(T).GetProperty(key)).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                // Row 0 holds the headers, so item i goes to row i+1; for example, the third item
                // (i=2) lands in row 3.
                IRow row = sheet.CreateRow(i + 1);
                col = 0;
                foreach (PropertyInfo p in propertys)
                {
                    ICell cell = row.CreateCell(col++);
                    object value = p.GetValue(list[i], null);
                    if (value != null)
                    {
                        // Every value is stored as text through ToString, so numbers are not
                        // written as numeric cells.
                        cell.SetCellValue(value.ToString());
                    }
                }
            }
            // FileMode.Create overwrites any existing file at this path.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
        }

        private List<T> ConvertToEntity(DataTable dt, IEnumerable<PropertyInfo> propertys)
        {
            List<T> list = new List<T>();
            foreach (DataRow row in dt.Rows)
            {
                // 新建一个items
                T item = new T();
                foreach (PropertyInfo p in propertys)
                {
                    // 属性名称
                    string cname = p.Name;
                    // A property with no column of the same name keeps the default value it got
                    // from new T().
                    if (!dt.Columns.Contains(cname))
                    {
                        continue;
                    }
                    object value = row[cname];
                    if (value != DBNull.Value)
                    {
                        // SetValue throws if the cell's type can't be assigned to the property.
                        p.SetValue(item, value, null);
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
