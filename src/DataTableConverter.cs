/*
 * Extension methods that turn a list into a DataTable, with one column per public property of the
 * declared element type T and one row per item. Nullable property types are unwrapped and null
 * values are stored as DBNull. The address book variant keeps only properties marked
 * AddressbookExportAllowed and, for Excel output, also drops those marked
 * AddressbookExportExcelForbidden.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static class DataTableConverter
    {
        public static DataTable ToDataTable<T>(this IList<T> list)
        {
            // Columns come from T rather than from each item's runtime type, so properties added
            // by a subclass are ignored.
            Type elementType = typeof(T);
            DataTable dataTable = new DataTable();
            foreach (var propInfo in elementType.GetProperties())
            {
                // DataColumn cannot take a Nullable type, so an int? property becomes an int
                // column, and its null values go in as DBNull below.
                Type t = Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType;
                dataTable.Columns.Add(propInfo.Name, t);
            }

            foreach (var item in list)
            {
                DataRow row = dataTable.NewRow();
                
                foreach (var propInfo in elementType.GetProperties())
                {
                    row[propInfo.Name] = propInfo.GetValue(item, null) ?? DBNull.Value;
                }
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }
        
        
        public static DataTable ToDataTableExportAddressbook<T>(this IList<T> list, bool isPdf)
        {
            Type elementType = typeof(T);
            DataTable dataTable = new DataTable();
            foreach (var propInfo in elementType.GetProperties())
            {
                // The attributes are only tested for presence; a property without
                // AddressbookExportAllowed never becomes a column, whatever the output type.
                var hasAllowedAttribute = System.Attribute.IsDefined(propInfo, typeof(AddressbookExportAllowed));
                var hasExcludeExcelAttribute = System.Attribute.IsDefined(propInfo, typeof(AddressbookExportExcelForbidden));
                
                if (isPdf)
                {
                    if(hasAllowedAttribute) {
                        Type t = Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType;
                        dataTable.Columns.Add(propInfo.Name, t);
                    }
                    
                }
                else
                {
                    if(hasAllowedAttribute && !hasExcludeExcelAttribute) {
                        Type t = Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType;
                        dataTable.Columns.Add(propInfo.Name, t);
                    }
                }
            }
                    

            foreach (var item in list)
            {
                DataRow row = dataTable.NewRow();

                // Rows repeat the column test for each property, so a value is written only to a
                // column that was created; a property carrying both attributes gets a PDF column
                // but no Excel one.
                foreach (var propInfo in elementType.GetProperties())
                {
                    var hasAllowedAttribute = System.Attribute.IsDefined(propInfo, typeof(AddressbookExportAllowed));
                    var hasExcludeExcelAttribute = System.Attribute.IsDefined(propInfo, typeof(AddressbookExportExcelForbidden));
                    if (isPdf)
                    {
                        if (hasAllowedAttribute)
                        {
                            row[propInfo.Name] = propInfo.GetValue(item, null) ?? DBNull.Value;
                        }
                    }
                    else
                    {
                        if (hasAllowedAttribute && !hasExcludeExcelAttribute)
                        {
                            row[propInfo.Name] = propInfo.GetValue(item, null) ?? DBNull.Value;
                        }
                    }
                }

                dataTable.Rows.Add(row);
            }

            return dataTable;
        }
    }
}
