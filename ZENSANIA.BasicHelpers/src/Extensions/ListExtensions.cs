using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ZENSANIA.DataTransfer.DTO.DynamicQuery;
using ZENSANIA.DataTransfer.Interface;

namespace ZENSANIA.BasicHelpers.Extensions;

/// <summary>
/// List extension methods
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// Applies select method to query.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="query"></param>
    /// <param name="predicate"></param>
    public static void ApplySelect<T>(this ISelectionQuery<T> query, Expression<Func<T, object>> predicate)
    {
        if (query.PropertySelection == null)
        {
            query.PropertySelection = new PropertySelection { Properties = [] };
        }

        var list = predicate.Body.Type.GetProperties().Select(x => x.Name).ToList();
        query.PropertySelection.Properties?.AddRange(list);

    }

    /// <summary>
    /// Returns non expando list of provided type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static object ExpandoToNonAnonymousList<T>(this List<T> list, Type t)
    {
        var listType = typeof(List<>).MakeGenericType(t);
        var iList = Activator.CreateInstance(listType);
        var method = iList.GetType().GetMethod("Add");

        foreach (var item in list)
        {
            if (item is ExpandoObject expandoObject)
            {
                // Create an instance of the target type
                var instance = Activator.CreateInstance(t);

                foreach (var property in expandoObject)
                {
                    var targetProperty = t.GetProperty(property.Key);
                    if (targetProperty != null && targetProperty.CanWrite)
                    {
                        var value = property.Value;
                        if (value != null && value.GetType() != targetProperty.PropertyType)
                        {
                            try
                            {
                                value = ConvertToType(value, targetProperty.PropertyType);
                            }
                            catch (Exception ex)
                            {
                                value = null;
                                Console.WriteLine($"Error converting value for property {property.Key}: {ex.Message}");
                            }
                        }
                        targetProperty.SetValue(instance, value);
                    }
                }

                method?.Invoke(iList, [instance]);
            }
            else
            {
                method?.Invoke(iList, [item?.ToType(t)]);
            }
        }

        return iList;
    }

    /// <summary>
    /// Checks whether list has some items
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static bool HasItems<T>([NotNullWhen(true)] this IList<T>? list)
    {
        return list != null && list.Count > 0;
    }

    /// <summary>
    /// Checks whether list has some items
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <param name="dict"></param>
    /// <returns></returns>
    public static bool HasItems<T1, T2>([NotNullWhen(true)] this IDictionary<T1, T2>? dict)
    {
        return dict != null && dict.Count > 0;
    }

    /// <summary>
    /// Converts list to non anonymous list
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="t"></param>
    /// <returns></returns>
    public static object ToNonAnonymousList<T>(this List<T> list, Type t)
    {
        var listType = typeof(List<>).MakeGenericType(t);
        var iList = Activator.CreateInstance(listType);
        var method = iList.GetType().GetMethod("Add");

        foreach (var item in list)
        {
            method?.Invoke(iList, [item?.ToType(t)]);
        }

        return iList;
    }

    /// <summary>
    /// Sorts nodes topologically (parents first)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="nodes"></param>
    /// <param name="getId"></param>
    /// <param name="getParentId"></param>
    /// <returns></returns>
    public static List<T> TopologicalSort<T>(this List<T> nodes, Func<T, Guid> getId, Func<T, Guid?> getParentId)
    {
        var visited = new HashSet<Guid>();
        var sortedList = new List<T>();

        void Visit(T node)
        {
            var id = getId(node);
            // Marked before the parent is visited, so a node that is its own ancestor ends the walk
            if (!visited.Add(id)) return;

            var parentId = getParentId(node);
            if (parentId.HasValue)
            {
                var parent = nodes.FirstOrDefault(n => getId(n).Equals(parentId.Value));
                if (parent != null)
                {
                    Visit(parent); // Ensure parent is visited first
                }
            }

            sortedList.Add(node);
        }

        foreach (var node in nodes)
        {
            Visit(node);
        }

        return sortedList;
    }

    /// <summary>
    /// Updates existing list entries with updated list values
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="allEntries"></param>
    /// <param name="updates"></param>
    /// <param name="keySelector"></param>
    public static void UpdateListEntries<T>(this List<T> allEntries, List<T>? updates, Func<T, object> keySelector)
    {
        if (updates is not null && updates.Any())
        {
            foreach (var update in updates)
            {
                var existingEntry = allEntries.FirstOrDefault(x => keySelector(x).Equals(keySelector(update)));
                if (existingEntry != null)
                {
                    var index = allEntries.IndexOf(existingEntry);
                    allEntries.RemoveAt(index);
                    allEntries.Insert(index, update);
                }
                else
                {
                    allEntries.Add(update);
                }
            }
        }
    }

    static object? ConvertToType(object? value, Type targetType)
    {
        if (value == null)
        {
            return null;
        }

        if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
            var underlyingType = Nullable.GetUnderlyingType(targetType);
            if (underlyingType != null)
            {
                return Convert.ChangeType(value, underlyingType);
            }
        }

        return Convert.ChangeType(value, targetType);
    }

    /// <summary>Determines whether the list contains ANY of the given items</summary>
    public static bool ContainsAny<T>(this List<T>? list, params T[] items)
    {
        if (list == null || list.Count == 0)
        {
            return false;
        }

        foreach (var item in items)
        {
            if (list.Contains(item))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Remove items from List.
    /// </summary>
    /// <typeparam name="T"></typeparam><param name="list"></param>
    /// <param name="items">Items to remove</param>

    public static void RemoveRange<T>(this List<T> list, IEnumerable<T> items)
    {
        foreach (var item in items.ToList())
        {
            list.Remove(item);
        }
    }

    /// <summary>
    /// Remove items from ICollection.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="collection"></param>
    /// <param name="items">Items to remove</param>
    public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items.ToList())
        {
            collection.Remove(item);
        }
    }

    static object? ToType(this object obj, Type type)
    {
        var @object = Activator.CreateInstance(type);
        var props = obj.GetType().GetProperties();
        foreach (var prop in props)
        {
            var propertyInfo = @object.GetType().GetProperty(prop.Name);
            propertyInfo?.SetValue(@object, prop.GetValue(obj, null), null);
        }
        return @object;
    }
}
