using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace NetworkSettings
{
    public class ExcelOut<T> where T : new()
    {
        /// <summary>
        /// Builds one T per row, copying only columns whose names match property names exactly;
        /// DBNull values leave the property at its default.
        /// </summary>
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
                    if (!dt.Columns.Contains(cname))
                    {
                        continue;
                    }
                    object value = row[cname];
                    if (value != DBNull.Value)
                    {
                        // The column value must already match the property type, since no
                        // conversion is done; a mismatch throws.
                        p.SetValue(item, value, null);
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
