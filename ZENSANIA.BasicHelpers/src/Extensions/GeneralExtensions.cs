/*
 * Converts objects loosely and reads non-public instance properties by name. As returns the object
 * itself when it already is a T and otherwise tries Convert.ChangeType, giving default on null or
 * on failure, so "42" gives 42 as int and "x" gives 0. GetPrivatePropertyValue throws on a null
 * object or an unknown name.
 */
namespace ZENSANIA.BasicHelpers.Extensions;

public static class GeneralExtensions
{
    public static T? As<T>(this object obj)
    {
        if (obj == null)
            return default(T);

        if (obj is T t)
            return t;

        try
        {
            return (T?)Convert.ChangeType(obj, typeof(T));
        }
        catch
        {
            return default(T);
        }
    }

    public static object GetPrivatePropertyValue<T>(this T obj, string propertyName)
    {
        if (obj == null)
            throw new ArgumentNullException(nameof(obj));

        var property = obj.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        if (property == null)
            throw new ArgumentException($"Property '{propertyName}' not found on type '{obj.GetType()}'.", nameof(propertyName));

        return property.GetValue(obj)!;
    }
}
