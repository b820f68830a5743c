/*
 * Turns the lines of a ';'-separated text file into new objects of T by reflection. The header
 * line is matched once against T's writable properties, which gives a column list that lines up
 * with the fields and holds null where nothing matches. Each later non-empty line then fills a
 * fresh T. ConvertValue turns the field texts into property values: the ToolFunctions string
 * extensions handle the listed number types and Convert.ChangeType handles the rest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace SELBERO.DTM.General.CsvSerialize
{
    /// <summary>The property is not read from the file.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CsvIgnoreAttribute : Attribute
    {
    }

    /// <summary>The column header the property is read from.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CsvNameAttribute : Attribute
    {
        public CsvNameAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// Reads a ';'-separated file whose first line names the columns into objects of T; a column
    /// without a property and empty lines are skipped.
    /// </summary>
    public class CsvSerializer<T> where T : new()
    {
        public IList<T> Deserialize(string filename)
        {
            var result = new List<T>();
            string[] lines = File.ReadAllLines(filename);
            if (lines.Length == 0)
            {
                return result;
            }
            // Holds one entry per header field, null included, so index i matches field i of every
            // data row.
            var columns = new List<PropertyInfo>();
            foreach (string header in lines[0].Split(';'))
            {
                PropertyInfo match = null;
                foreach (PropertyInfo p in typeof(T).GetProperties())
                {
                    var nameattribute = (CsvNameAttribute)Attribute.GetCustomAttribute(p, typeof(CsvNameAttribute));
                    // The match ignores case and the spaces around the header, and a CsvName
                    // replaces the property name; the loop does not stop at a match, so when
                    // several properties match, the last one GetProperties returns wins.
                    if (p.CanWrite && !Attribute.IsDefined(p, typeof(CsvIgnoreAttribute)) && string.Equals(nameattribute != null ? nameattribute.Name : p.Name, header.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        match = p;
                    }
                }
                columns.Add(match);
            }
            for (int n = 1; n < lines.Length; n++)
            {
                if (lines[n].Trim() == "")
                {
                    continue;
                }
                string[] values = lines[n].Split(';');
                T item = new T();
                // A row shorter than the header leaves the remaining properties as new T() set
                // them; fields beyond the header are ignored.
                for (int i = 0; i < values.Length && i < columns.Count; i++)
                {
                    if (columns[i] != null)
                    {
                        columns[i].SetValue(item, ConvertValue(values[i].Trim(), columns[i].PropertyType));
                    }
                }
                result.Add(item);
            }
            return result;
        }

        private static object ConvertValue(string value, Type type)
        {
            if (type == typeof(string)) return value;
            // The number types go through ToolFunctions: "0x" hex is accepted, text that is no
            // number gives 0, and out-of-range values keep their low bits, so "300" into a byte
            // gives 44.
            if (type == typeof(ushort)) return value.ToUShort();
            if (type == typeof(byte)) return value.ToByte();
            if (type == typeof(int)) return value.ToInt();
            if (type == typeof(uint)) return value.ToUInt();
            // Accepts "1,5" as well as "1.5", both giving 1.5.
            if (type == typeof(float)) return value.ToFloatCommaOrPoint();
            // Unlike the number types above, a text this call cannot convert (for example "yes"
            // for a bool) throws instead of giving a default.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
