/*
 * Builds one T per element of a JSON array read from a Unity text resource, setting each public
 * field named by an element's key. Convert adapts MiniJSON values to the field's type: an
 * AntiHackInt is written into the instance the row already holds, ObscuredFloat and float[] are
 * built from numbers, and everything else goes through Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace StaticData
{
    /// <summary>
    /// Reads a table from a JSON file under Resources/Data: a list of rows whose keys name the
    /// record's fields.
    /// </summary>
    public static class TableLoader
    {
        public static List<T> Load<T>(string name) where T : new()
        {
            List<T> rows = new List<T>();
            TextAsset asset = (TextAsset)Resources.Load("Data/" + name);
            foreach (object item in (List<object>)MiniJSON.Json.Deserialize(asset.text))
            {
                T row = new T();
                foreach (KeyValuePair<string, object> cell in (Dictionary<string, object>)item)
                {
                    // A key with no matching public field gives null here, so the next line
                    // throws.
                    FieldInfo field = typeof(T).GetField(cell.Key);
                    field.SetValue(row, Convert(cell.Value, field.FieldType, field.GetValue(row)));
                }
                rows.Add(row);
            }
            return rows;
        }

        static object Convert(object value, Type type, object current)
        {
            if (type == typeof(AntiHackInt))
            {
                ((AntiHackInt)current).Int = System.Convert.ToInt32(value);
                return current;
            }
            if (type == typeof(ObscuredFloat))
                return (ObscuredFloat)System.Convert.ToSingle(value);
            if (type == typeof(float[]))
                return ((List<object>)value).ConvertAll(v => System.Convert.ToSingle(v)).ToArray();
            // For example, a Rate of 2 parses as long 2 and becomes double 2.0.
            return System.Convert.ChangeType(value, type);
        }
    }
}
