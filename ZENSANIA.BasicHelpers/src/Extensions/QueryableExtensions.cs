/*
 * Lists the properties of T named in the Include calls of a query by walking its expression tree.
 * Every method-call argument is visited in turn, so Include calls chained behind other calls are
 * found as well. Names come from the text of quoted lambda arguments and from constant arguments,
 * and each name is looked up on T.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZENSANIA.BasicHelpers.Extensions;

public static class QueryableExtensions
{
    public static List<PropertyInfo> GetIncludedProperties<T>(this IQueryable<T> queryable)
    {
        List<PropertyInfo> propList = new List<PropertyInfo>();
        void GetIncludeExpression(MethodCallExpression methodCallExpression)
        {
            if (methodCallExpression == null)
                return;

            if (methodCallExpression.Method.Name == "Include")
            {
                var lambdaArgument = methodCallExpression.Arguments.FirstOrDefault(x => x is UnaryExpression) as UnaryExpression;
                if (lambdaArgument != null)
                {
                    // \1 requires the lambda parameter again after the arrow, so "x => x.Orders"
                    // yields Orders, and "x => x.Orders.Items" also yields only Orders.
                    var regex    = "(\\w+)\\s*\\=\\>\\s*\\1\\.(\\w+)";
                    var prop     = Regex.Match(lambdaArgument.ToString(), regex).Groups[2].Value;
                    var property = typeof(T).GetProperty(prop);
                    if (property != null)
                        propList.Add(property);
                }

                var constantArgument = methodCallExpression.Arguments.FirstOrDefault(x => x is ConstantExpression) as ConstantExpression;
                if (constantArgument != null)
                {
                    var prop     = constantArgument.Value.ToString();
                    var property = typeof(T).GetProperty(prop);
                    if (property != null)
                        propList.Add(property);
                }
            }

            var methodArguments = methodCallExpression.Arguments.OfType<MethodCallExpression>().ToList();
            if (methodArguments is { Count: > 0 })
            {
                foreach (var item in methodArguments)
                {
                    GetIncludeExpression(item);
                }
            }
        }

        // A root expression that is not a method call yields an empty list.
        GetIncludeExpression(queryable.Expression as MethodCallExpression);
        return propList;
    }
}
