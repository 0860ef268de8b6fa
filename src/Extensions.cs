/*
 * Supplies reflection and enumeration helpers. GetFieldValue and SetFieldValue find a field by
 * name through GetFieldInfo and read or write it, which lets the type descriptor reach a private
 * base class field. Merge combines set operations.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;
    using System.Collections;
    using System.Reflection;

    internal static class Extensions
    {
        /// <summary>
        /// Does nothing when either argument is null. Only a failure in GetEnumerator is swallowed;
        /// exceptions from MoveNext or from the action propagate.
        /// </summary>
        internal static void ForEach(this IEnumerable enumerable, Action<object> action)
        {
            if (enumerable != null && action != null)
            {
                IEnumerator iterator = null;
                try
                {
                    iterator = enumerable.GetEnumerator();
                }
                catch (Exception)
                {
                }

                if (iterator != null)
                {
                    while (iterator.MoveNext())
                    {
                        action(iterator.Current);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first item the predicate accepts. It returns null when nothing matches, when
        /// either argument is null, or when GetEnumerator throws, so a matching null item cannot be
        /// told apart from no match.
        /// </summary>
        internal static object Find(this IEnumerable enumerable, Predicate<object> predicate)
        {
            object searchResult = null;

            if (enumerable != null && predicate != null)
            {
                IEnumerator iterator = null;
                try
                {
                    iterator = enumerable.GetEnumerator();
                }
                catch (Exception)
                {
                }

                if (iterator != null)
                {
                    while (iterator.MoveNext())
                    {
                        if (predicate(iterator.Current))
                        {
                            searchResult = iterator.Current;
                            break;
                        }
                    }
                }
            }

            return searchResult;
        }

        /// <summary>
        /// Reads the descriptor's field named element and returns it only if it implements
        /// IStandardValueProvider; otherwise it returns null.
        /// </summary>
        internal static IStandardValueProvider GetStandardValueProvider(this System.ComponentModel.PropertyDescriptor descriptor) => 
            descriptor?.GetFieldValue("element") as IStandardValueProvider;

        /// <summary>
        /// Walks from the given type up through its base types, because GetFields does not return
        /// private fields declared on a base class. The name match is exact and case-sensitive, and
        /// the most derived declaration wins. An empty or null name returns null.
        /// </summary>
        internal static FieldInfo GetFieldInfo(this Type type, string fieldName)
        {
            FieldInfo fieldInfo = null;
            if (!String.IsNullOrEmpty(fieldName))
            {
                while (type != null && fieldInfo == null)
                {
                    fieldInfo = 
                        (type?.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                        ?? new FieldInfo[] { }).Find(item =>
                        {
                            bool found = false;

                            FieldInfo eachFieldInfo = item as FieldInfo;
                            if (eachFieldInfo.Name.Equals(fieldName))
                            {
                                found = true;
                            }

                            return found;
                        }) as FieldInfo;

                    type = type.BaseType;
                }
            }

            return fieldInfo;
        }

        internal static object GetFieldValue(this object instance, string fieldName)
        {
            FieldInfo fieldInfo = instance?.GetType()?.GetFieldInfo(fieldName);

            return fieldInfo?.GetValue(instance);
        }

        /// <summary>
        /// Returns true only when a write happens. Null is written only into fields whose type is
        /// not a value type. A non-null value must be assignable to the field type and differ from
        /// the current value by Equals; an equal value returns false and nothing is written.
        /// </summary>
        internal static bool SetFieldValue(this object instance, string fieldName, object value)
        {
            bool result = false;

            FieldInfo fieldInfo = instance?.GetType()?.GetFieldInfo(fieldName);

            if (fieldInfo != null && instance != null)
            {
                if (value == null)
                {
                    if (!fieldInfo.FieldType.IsValueType)
                    {
                        fieldInfo.SetValue(instance, value);
                        result = true;
                    }
                }
                else
                {
                    if (fieldInfo.FieldType.IsAssignableFrom(value.GetType()) &&
                        !value.Equals(fieldInfo.GetValue(instance)))
                    {
                        fieldInfo.SetValue(instance, value);
                        result = true;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Intersection on either side wins. Otherwise the result is the bitwise AND, so Union with
        /// Union gives Union and Union with None gives None.
        /// </summary>
        internal static SetOperation Merge(this SetOperation current, SetOperation operation)
        {
            if (SetOperation.Intersection.Equals(current) || SetOperation.Intersection.Equals(operation))
                return SetOperation.Intersection;
            else
                return current & operation;
        }
    }
}
