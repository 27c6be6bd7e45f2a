using System;
using System.Reflection;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class ReflectionExtensions
{
    /// <summary>
    /// Gets custom attribute
    /// </summary>
    /// <typeparam name="TAttribute"></typeparam>
    /// <param name="propertyInfo"></param>
    /// <returns></returns>
    public static TAttribute? GetCustomAttribute<TAttribute>(this PropertyInfo propertyInfo) where TAttribute : Attribute
    {
        return CustomAttributeExtensions.GetCustomAttribute<TAttribute>(propertyInfo);
    }

    /// <summary>
    /// Gets custom attribute
    /// </summary>
    /// <typeparam name="TAttribute"></typeparam>
    /// <param name="fieldInfo"></param>
    /// <returns></returns>
    public static TAttribute? GetCustomAttribute<TAttribute>(this FieldInfo fieldInfo) where TAttribute : Attribute
    {
        return CustomAttributeExtensions.GetCustomAttribute<TAttribute>(fieldInfo);
    }

    /// <summary>
    /// Gets custom attribute
    /// </summary>
    /// <typeparam name="TAttribute"></typeparam>
    /// <param name="memberInfo"></param>
    /// <returns></returns>
    public static TAttribute? GetCustomAttribute<TAttribute>(this MemberInfo memberInfo) where TAttribute : Attribute
    {
        return CustomAttributeExtensions.GetCustomAttribute<TAttribute>(memberInfo);
    }

    /// <summary>
    /// Gets type from appdomain
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public static Type? GetTypeFromAppdomian(string typeName)
    {
        var type = Type.GetType(typeName);

        if (type != null)
        {
            return type;
        }

        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            type = a.GetType(typeName);
            if (type != null) return type;
        }
        return null;
    }

    /// <summary>
    /// Gets property value
    /// </summary>
    /// <param name="o"></param>
    /// <param name="propertyName"></param>
    /// <param name="bindingFlags"></param>
    /// <returns></returns>
    public static object? GetValue(this object o, string propertyName, BindingFlags bindingFlags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
    {
        if (string.IsNullOrWhiteSpace(propertyName)) return null;

        var pi = o.GetType().GetProperty(propertyName, bindingFlags);

        return pi?.GetValue(o);
    }

    /// <summary>
    /// Checks if property has attribute
    /// </summary>
    /// <typeparam name="TAttribute"></typeparam>
    /// <param name="property"></param>
    /// <returns></returns>
    public static bool HasAttribute<TAttribute>(this PropertyInfo property)
        where TAttribute : Attribute
    {
        return property.GetCustomAttribute<TAttribute>() != null;
    }

    /// <summary>
    /// Extension method that determines whether given type implements TInterface interface
    /// </summary>
    /// <typeparam name="TInterface"></typeparam>
    /// <param name="propertyInfo"></param>
    /// <returns></returns>
    public static bool ImplementsInterface<TInterface>(this PropertyInfo propertyInfo)
    {
        return typeof(TInterface).IsAssignableFrom(propertyInfo.PropertyType);
    }

    /// <summary>
    /// Extension method that determines whether given type implements TInterface interface
    /// </summary>
    /// <typeparam name="TInterface"></typeparam>
    /// <returns></returns>
    public static bool ImplementsInterface<TInterface>(this Type type)
    {
        var interfaceType = typeof(TInterface);
        return interfaceType.IsAssignableFrom(type);
    }

    /// <summary>
    /// Invokes method
    /// </summary>
    /// <param name="o"></param>
    /// <param name="methodName"></param>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public static object? InvokeMethod(this object o, string methodName, params object?[] parameters)
    {
        var method = o.GetType().GetMethod(methodName);
        return method?.Invoke(o, parameters);
    }

    /// <summary>
    /// Sets property value
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="propertyName"></param>
    /// <param name="value"></param>
    public static void SetValue(this object obj, string propertyName, object? value)
    {
        if (string.IsNullOrWhiteSpace(propertyName)) return;

        var pi = obj.GetType().GetProperty(propertyName);

        pi?.SetValue(obj, value);
    }

    /// <summary>
    /// Safe property getter
    /// </summary>
    /// <param name="type"></param>
    /// <param name="propertyName"></param>
    /// <param name="propertyInfo"></param>
    /// <returns></returns>
    public static bool TryGetProperty(this Type type, string propertyName, out PropertyInfo? propertyInfo)
    {
        propertyInfo = type.GetProperty(propertyName);
        return propertyInfo != null;
    }
}
