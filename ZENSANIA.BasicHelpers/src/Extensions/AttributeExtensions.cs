/*
 * Reads a value from the first attribute of a given type found on a type or property, also asking
 * for inherited ones, through a selector. A null target or a missing attribute yields default of
 * TValue, and the selector is then never called.
 */
using System.Reflection;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class AttributeExtensions
{
    public static TValue? GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
    {
        if (type?.GetCustomAttributes(typeof(TAttribute), true)
            .FirstOrDefault() is TAttribute att)
        {
            return valueSelector(att);
        }
        return default;
    }
    public static TValue? GetAttributeValue<TAttribute, TValue>(
        this PropertyInfo property,
        Func<TAttribute, TValue> valueSelector)
        where TAttribute : Attribute
    {
        if (property == null)
            return default;

        if (property.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute attribute)
        {
            return valueSelector(attribute);
        }

        return default;
    }
}
