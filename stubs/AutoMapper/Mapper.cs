// Stand-in for the old static AutoMapper API (Mapper.CreateMap and Mapper.DynamicMap), which no
// served AutoMapper version still has. It holds only the two members the data layer calls and
// maps an IDataReader's records onto new objects, column name = property name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace AutoMapper
{
    public static class Mapper
    {
        /// <summary>
        /// Maps are made on demand by DynamicMap, so there is nothing to register.
        /// </summary>
        public static void CreateMap<TSource, TDestination>()
        {
        }

        /// <summary>
        /// From an IDataReader: a T maps the reader's current record, so the caller reads to it
        /// first; an IEnumerable&lt;T&gt; maps every remaining record.
        /// </summary>
        public static TDestination DynamicMap<TSource, TDestination>(TSource source)
        {
            var reader = (IDataReader)source;
            var destination = typeof(TDestination);
            Type itemType = destination.IsGenericType && destination.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? destination.GetGenericArguments()[0] : null;
            if (itemType == null)
                return (TDestination)MapRecord(reader, destination);

            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            while (reader.Read())
                list.Add(MapRecord(reader, itemType));
            return (TDestination)list;
        }

        private static object MapRecord(IDataRecord record, Type type)
        {
            object item = Activator.CreateInstance(type, true);
            for (int i = 0; i < record.FieldCount; i++)
            {
                PropertyInfo pi = type.GetProperty(record.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (pi == null || pi.GetSetMethod(true) == null || record.IsDBNull(i))
                    continue;
                Type target = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                object value = record.GetValue(i);
                pi.SetValue(item, target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target));
            }
            return item;
        }
    }
}
