// Stands in for the game's server: reads the plain data files into the project's own classes.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

using Common.ODX;

namespace GameServer
{
    /// <summary>
    /// Reads a JSON data file into objects: JSON names are the classes' field names, and an
    /// object of a subclass names its ODX type in "$type" (e.g. "TArtifactTreasure"); a string
    /// in place of an object names an object of the ODX database (e.g. "/UTV/5101").
    /// </summary>
    public class TDataReader
    {
        private TODX m_ODX;

        public TDataReader(TODX odx)
        {
            m_ODX = odx;
        }

        public T ReadFile<T>(string path)
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                return (T)Read(document.RootElement, typeof(T), Path.GetFileName(path));
            }
        }

        private object Read(JsonElement element, Type type, string where)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return element.GetString();
            }
            if (element.ValueKind == JsonValueKind.String && typeof(TSuper).IsAssignableFrom(type))
            {
                // A name of the ODX database (e.g. a unit type "/UTV/5101"): the object registered under it.
                TSuper named = m_ODX.ODXDatabase.GetObject_IFP(element.GetString());
                if (named == null)
                {
                    throw new InvalidDataException(where + ": no object named " + element.GetString());
                }
                return named;
            }
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(element.GetString());
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(element.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            }
            if (type.IsEnum)
            {
                return element.ValueKind == JsonValueKind.String ? Enum.Parse(type, element.GetString()) : Enum.ToObject(type, element.GetInt32());
            }
            if (type.IsPrimitive)
            {
                return element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False
                    ? element.GetBoolean()
                    : Convert.ChangeType(element.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (element.ValueKind == JsonValueKind.Array)
            {
                IList list = (IList)Activator.CreateInstance(type);
                Type itemType = ListItemType(type);
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Read(item, itemType, where));
                }
                return list;
            }

            JsonElement typeName;
            if (element.TryGetProperty("$type", out typeName))
            {
                type = m_ODX.GetTypeData(typeName.GetString()).Type;
            }
            object obj = Activator.CreateInstance(type, true);
            foreach (JsonProperty property in element.EnumerateObject())
            {
                if (property.Name == "$type")
                {
                    continue;
                }
                FieldInfo field = FindField(type, property.Name);
                if (field == null)
                {
                    throw new InvalidDataException(where + ": " + type.Name + " has no field " + property.Name);
                }
                field.SetValue(obj, Read(property.Value, field.FieldType, where));
            }
            return obj;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        private static Type ListItemType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }
            throw new InvalidDataException(type.Name + " is not a list");
        }
    }
}
