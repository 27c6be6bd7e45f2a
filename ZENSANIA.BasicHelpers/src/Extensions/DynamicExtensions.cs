/*
 * Turns member lambdas into names or PropertyInfo, and dotted paths into a PropertyInfo or a
 * chained member access expression. Path lookups go one segment at a time on the previous
 * property's type and return null at the first missing segment. The lambda helpers throw on shapes
 * they do not accept.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class DynamicExtensions
{
    public static string GetMemberName(this Expression expression)
    {
        string name;
        switch (expression)
        {
            case MemberExpression memberExpression:
                name = memberExpression.Member.Name;
                break;
            // A value-type member in a lambda returning object arrives wrapped in a Convert node,
            // as in x => (object)x.Id.
            case UnaryExpression { Operand: MemberExpression operand }:
                name = operand.Member.Name;
                break;
            default:
                throw new NotSupportedException("Unsupported expression type: " + expression.GetType().Name);
        }

        return name;
    }

    public static PropertyInfo? GetNestedProperty(this Type type, string propertyPath)
    {
        // Only the last property of the path is returned, so "Address.City" yields City as found
        // on Address's type.
        if (string.IsNullOrEmpty(propertyPath)) return null;

        var pathParts = propertyPath.Split('.');
        PropertyInfo? propertyInfo = null;

        foreach (var part in pathParts)
        {
            if (type == null) return null;
            propertyInfo = type.GetProperty(part);
            if (propertyInfo == null) return null;
            type = propertyInfo.PropertyType;
        }

        return propertyInfo;
    }

    public static Expression? GetPropertyExpression(this Expression parent, string propertyPath)
    {
        while (true)
        {
            var propertyPathComponents = propertyPath.Split('.');

            var property = parent.Type.GetProperty(propertyPathComponents[0]);
            if (property == null) return null;
            // Each pass wraps the previous expression, so from parameter p the path "A.B" builds
            // p.A, then p.A.B.
            var memberExpression = Expression.Property(parent, property);

            if (propertyPathComponents.Length == 1) return memberExpression;

            parent = memberExpression;
            // Drops the first segment and its dot, so "A.B.C" becomes "B.C".
            propertyPath = propertyPath[(propertyPathComponents[0].Length + 1)..];
        }
    }

    public static PropertyInfo GetPropertyInfoFromExpression<TSource, TProperty>(this Expression<Func<TSource, TProperty>> propertyLambda)
    {
        var type = typeof(TSource);

        if (propertyLambda.Body is not MemberExpression member)
        {
            throw new ArgumentException($"Expression '{propertyLambda}' refers to a method, not a property.");
        }

        if (member.Member is not PropertyInfo propInfo)
        {
            throw new ArgumentException($"Expression '{propertyLambda}' refers to a field, not a property.");
        }

        // Rejects x => x.Customer.Name, whose property belongs to Customer's type rather than
        // TSource or a base of it.
        if (propInfo.ReflectedType != null && type != propInfo.ReflectedType && !type.IsSubclassOf(propInfo.ReflectedType))
        {
            throw new ArgumentException($"Expression '{propertyLambda}' refers to a property that is not from type {type}.");
        }

        return propInfo;
    }

    public static bool ImplementsInterface<TInterface>(this PropertyInfo propertyInfo)
    {
        if (propertyInfo == null)
        {
            return false;
        }

        // Also true for base classes, since any type assignable to TInterface counts.
        return typeof(TInterface).IsAssignableFrom(propertyInfo.PropertyType);
    }
}
