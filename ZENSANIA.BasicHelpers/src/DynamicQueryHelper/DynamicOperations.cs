namespace ZENSANIA.BasicHelpers.DynamicQueryHelper
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using ZENSANIA.BasicHelpers.Extensions;
    using ZENSANIA.DataTransfer.DTO.DynamicQuery;

    /// <summary>
    /// The dynamic operations.
    /// </summary>
    public static class DynamicOperations
    {
        #region Public

        /// <summary>
        /// Get distinct properties in IQueryable
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <returns>
        /// The <see cref="IQueryable"/>.
        /// </returns>
        public static IQueryable<T> DistinctBy<T>(this IQueryable<T> source, string propertyName)
        {
            // Build parameter expression for lambda
            Type entityType = typeof(T);
            ParameterExpression p = Expression.Parameter(entityType, "x");
            Expression propertyAccess = CreateNullSafePropertyAccess(p, propertyName);
            LambdaExpression orderByExp = Expression.Lambda(propertyAccess, p);

            // Build the Method to determine just the distinct values
            MethodInfo groupByMethod = typeof(Queryable).GetMethods().First(m => m.Name == "GroupBy" && m.GetParameters().Length == 2).MakeGenericMethod(entityType, propertyAccess.Type);
            MethodInfo selectMethod = typeof(Queryable).GetMethods().First(m => m.Name == "Select" && m.GetParameters().Length == 2).MakeGenericMethod(typeof(IGrouping<,>).MakeGenericType(propertyAccess.Type, entityType), entityType);

            MethodCallExpression groupByExp = Expression.Call(null, groupByMethod, source.Expression, Expression.Quote(orderByExp));

            // Now we have to select just the distinct values
            ParameterExpression item = Expression.Parameter(typeof(IGrouping<,>).MakeGenericType(propertyAccess.Type, entityType), "g"); // we are working against the collection return from GroupBy
            MethodInfo firstMethod = typeof(Enumerable).GetMethods().First(m => m.Name == "First" && m.GetParameters().Length == 1).MakeGenericMethod(entityType);
            LambdaExpression picker = Expression.Lambda(Expression.Call(null, firstMethod, item), item);

            MethodCallExpression resultExp = Expression.Call(null, selectMethod, groupByExp, Expression.Quote(picker));
            return source.Provider.CreateQuery<T>(resultExp);
        }

        /// <summary>
        /// Creates a lambda expression of Function{bool} that compares values
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="nameOfParameter">
        /// The name Of Parameter.
        /// </param>
        /// <param name="valueToCompare">
        /// The value To Compare.
        /// </param>
        /// <returns>
        /// The <see cref="Expression"/>.
        /// </returns>
        public static Expression<Func<T, bool>> Equals<T>(string nameOfParameter, object valueToCompare)
        {
            return Matches<T>(nameOfParameter, valueToCompare, QueryWhere.PredicateOperator.IsEqual);
        }

        /// <summary>
        /// Gets the match decimal.
        /// </summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="rightValue">The right value.</param>
        /// <param name="queryWhere">The query where.</param>
        /// <returns>A value indicating whether the data is match.</returns>
        public static bool MatchDecimal(decimal? leftValue, decimal? rightValue, QueryWhere queryWhere)
        {
            // If the left value is null, then return false
            if (!leftValue.HasValue)
            {
                return false;
            }

            switch (queryWhere.Operator)
            {
                case QueryWhere.PredicateOperator.LessThan:
                    return leftValue < rightValue;

                case QueryWhere.PredicateOperator.LessThanOrEqual:
                    return leftValue <= rightValue;

                case QueryWhere.PredicateOperator.IsEqual:
                    return leftValue == rightValue;

                case QueryWhere.PredicateOperator.IsNotEqual:
                    return leftValue != rightValue;

                case QueryWhere.PredicateOperator.GreaterThan:
                    return leftValue > rightValue;

                case QueryWhere.PredicateOperator.GreaterThanOrEqual:
                    return leftValue >= rightValue;

                default:
                    return leftValue == rightValue;
            }
        }

        /// <summary>
        /// Gets the match double.
        /// </summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="rightValue">The right value.</param>
        /// <param name="queryWhere">The query where.</param>
        /// <returns>A value indicating whether the data is match.</returns>
        public static bool MatchDouble(double? leftValue, double? rightValue, QueryWhere queryWhere)
        {
            // If the left value is null, then return false
            if (!leftValue.HasValue)
            {
                return false;
            }

            switch (queryWhere.Operator)
            {
                case QueryWhere.PredicateOperator.LessThan:
                    return leftValue < rightValue;

                case QueryWhere.PredicateOperator.LessThanOrEqual:
                    return leftValue <= rightValue;

                case QueryWhere.PredicateOperator.IsEqual:
                    return leftValue == rightValue;

                case QueryWhere.PredicateOperator.IsNotEqual:
                    return leftValue != rightValue;

                case QueryWhere.PredicateOperator.GreaterThan:
                    return leftValue > rightValue;

                case QueryWhere.PredicateOperator.GreaterThanOrEqual:
                    return leftValue >= rightValue;

                default:
                    return leftValue == rightValue;
            }
        }

        /// <summary>
        /// Creates a lambda expression of Function{bool} that compares values
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="nameOfParameter">
        /// The name of parameter.
        /// </param>
        /// <param name="valueToCompare">
        /// The value to compare.
        /// </param>
        /// <param name="predicateOperator">
        /// The predicate Operator.
        /// </param>
        /// <returns>
        /// The <see cref="Expression"/>.
        /// </returns>
        public static Expression<Func<T, bool>> Matches<T>(string nameOfParameter, object valueToCompare, QueryWhere.PredicateOperator predicateOperator)
        {
            var paramExpr = Expression.Parameter(typeof(T));
            Expression resultExpr = Expression.Constant(value: true);

            // Use GetPropertyExpression to resolve the property
            var prop = paramExpr.GetPropertyExpression(nameOfParameter);
            var convertedExpr = Nullable.GetUnderlyingType(prop.Type) != null
                ? Expression.Constant(valueToCompare != null ? Convert.ChangeType(valueToCompare, Nullable.GetUnderlyingType(prop.Type)) : null, prop.Type)
                : Expression.Constant(valueToCompare != null && prop.Type.IsValueType ? Convert.ChangeType(valueToCompare, prop.Type) : valueToCompare);
            Expression? condition = null;
            switch (predicateOperator)
            {
                case QueryWhere.PredicateOperator.LessThan:
                    condition = Expression.LessThan(prop, convertedExpr);
                    break;
                case QueryWhere.PredicateOperator.LessThanOrEqual:
                    condition = Expression.LessThanOrEqual(prop, convertedExpr);
                    break;
                case QueryWhere.PredicateOperator.IsEqual:
                    condition = Expression.Equal(prop, convertedExpr);
                    break;
                case QueryWhere.PredicateOperator.IsNotEqual:
                    condition = Expression.NotEqual(prop, convertedExpr);
                    break;
                case QueryWhere.PredicateOperator.GreaterThanOrEqual:
                    condition = Expression.GreaterThanOrEqual(prop, convertedExpr);
                    break;
                case QueryWhere.PredicateOperator.GreaterThan:
                    condition = Expression.GreaterThan(prop, convertedExpr);
                    break;
            }

            if (condition != null)
            {
                resultExpr = Expression.AndAlso(resultExpr, condition);
            }

            return Expression.Lambda<Func<T, bool>>(resultExpr, paramExpr);
        }

        /// <summary>
        /// Gets the match int.
        /// </summary>
        /// <param name="leftValue">The left value.</param>
        /// <param name="rightValue">The right value.</param>
        /// <param name="queryWhere">The query where.</param>
        /// <returns>A value indicating whether the data is match.</returns>
        public static bool MatchInt(int? leftValue, int? rightValue, QueryWhere queryWhere)
        {
            // If the left value is null, then return false
            if (!leftValue.HasValue)
            {
                return false;
            }

            switch (queryWhere.Operator)
            {
                case QueryWhere.PredicateOperator.LessThan:
                    return leftValue < rightValue;

                case QueryWhere.PredicateOperator.LessThanOrEqual:
                    return leftValue <= rightValue;

                case QueryWhere.PredicateOperator.IsEqual:
                    return leftValue == rightValue;

                case QueryWhere.PredicateOperator.IsNotEqual:
                    return leftValue != rightValue;

                case QueryWhere.PredicateOperator.GreaterThan:
                    return leftValue > rightValue;

                case QueryWhere.PredicateOperator.GreaterThanOrEqual:
                    return leftValue >= rightValue;

                default:
                    return leftValue == rightValue;
            }
        }

        /// <summary>
        /// Creates a lambda expression of OrderBy clause
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <param name="descending">
        /// if set to <c>true</c> [descending].
        /// </param>
        /// <returns>
        /// The <see cref="IQueryable"/>.
        /// </returns>
        public static IQueryable<T> Sort<T>(this IQueryable<T> source, string propertyName, bool descending = false)
        {
            Type entityType = typeof(T);

            // Build parameter expression for lambda
            ParameterExpression p = Expression.Parameter(entityType, "p");
            Expression propertyAccess = CreateNullSafePropertyAccess(p, propertyName);
            LambdaExpression orderByExp = Expression.Lambda(propertyAccess, p);

            // Build call to Queryable.OrderBy()
            MethodCallExpression resultExp = Expression.Call(
                typeof(Queryable),
                descending ? "OrderByDescending" : "OrderBy",
                new Type[] { entityType, propertyAccess.Type },
                source.Expression,
                Expression.Quote(orderByExp));

            // Apply the sort order to query
            return source.Provider.CreateQuery<T>(resultExp);
        }

        /// <summary>
        /// Creates a lambda expression of Function{bool} that compares string values
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="propertyName">
        /// The name Of Parameter.
        /// </param>
        /// <param name="propertyValue">
        /// The value To Compare.
        /// </param>
        /// <param name="ignoreCase">
        /// The ignore Case.
        /// </param>
        /// <returns>
        /// The <see cref="Expression"/>.
        /// </returns>
        public static Expression<Func<T, bool>> StringContains<T>(string propertyName, string propertyValue, bool ignoreCase = true)
        {
            // Parameter expression for lambda
            ParameterExpression pe = Expression.Parameter(typeof(T), "type");

            // Built lambda expression with null checking support
            Expression exp = pe.GetPropertyExpression(propertyName);
            if (exp == null)
            {
                return arg => false;
            }

            // Build string-specific logic
            MethodInfo containsMethod = typeof(string).GetMethod("Contains", new Type[] { typeof(string) });
            if (containsMethod == null)
            {
                return arg => false;
            }

            BinaryExpression isNotNull = Expression.NotEqual(exp, Expression.Constant(null, exp.Type));
            Expression method;

            if (ignoreCase)
            {
                // Convert the input string into lower case, for case insensitive comparison
                ConstantExpression stringExp = Expression.Constant(propertyValue.ToLower(), typeof(string));
                MethodInfo toLowerMethod = typeof(string).GetMethods().First(x => x.Name == "ToLower" && x.GetParameters().Length == 0);
                method = Expression.Call(Expression.Call(exp, toLowerMethod), containsMethod, stringExp);
            }
            else
            {
                // Work with literal as presented
                ConstantExpression stringExp = Expression.Constant(propertyValue, typeof(string));
                method = Expression.Call(exp, containsMethod, stringExp);
            }

            // Null-check result expression
            Expression resultExpr = Expression.Condition(isNotNull, method, Expression.Constant(false));
            return Expression.Lambda<Func<T, bool>>(resultExpr, pe);
        }

        /// <summary>
        /// Gets the string match.
        /// </summary>
        /// <param name="leftString">The left string.</param>
        /// <param name="rightString">The right string.</param>
        /// <param name="queryWhere">The query where.</param>
        /// <returns>
        /// A value indicating whether the data are a match.
        /// </returns>
        public static bool StringMatch(string leftString, string rightString, QueryWhere queryWhere)
        {
            // If the left string is null, then return false
            if (leftString == null)
            {
                return false;
            }

            // Convert the leftString and rightString to lower case if both of the supplied string is case-insensitive
            string leftStr = queryWhere.IgnoreCase ? leftString.ToLowerInvariant() : leftString;
            string rightStr = queryWhere.IgnoreCase ? rightString.ToLowerInvariant() : rightString;

            // Perform the condition
            switch (queryWhere.Operator)
            {
                case QueryWhere.PredicateOperator.IsEqual:
                    return leftStr == rightStr;

                case QueryWhere.PredicateOperator.IsNotEqual:
                    return leftStr != rightStr;

                case QueryWhere.PredicateOperator.StartsWith:
                    return leftStr.StartsWith(rightStr);

                case QueryWhere.PredicateOperator.EndsWith:
                    return leftStr.EndsWith(rightStr);

                case QueryWhere.PredicateOperator.Contains:
                default:
                    return leftStr.Contains(rightStr);
            }
        }

        /// <summary>
        /// Creates a lambda expression of Function{bool} that compares string values
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="propertyName">
        /// The name Of Parameter.
        /// </param>
        /// <param name="propertyValue">
        /// The value To Compare.
        /// </param>
        /// <param name="ignoreCase">
        /// The ignore Case.
        /// </param>
        /// <returns>
        /// The <see cref="Expression"/>.
        /// </returns>
        public static Expression<Func<T, bool>> StringMatches<T>(string propertyName, string propertyValue, bool ignoreCase = true)
        {
            // Parameter expression for lambda
            ParameterExpression pe = Expression.Parameter(typeof(T), "type");

            // Built lambda expression with null checking support
            Expression exp = pe.GetPropertyExpression(propertyName);
            if (exp == null)
            {
                return arg => false;
            }

            // Build string-specific logic
            MethodInfo equalsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string) });
            if (equalsMethod == null)
            {
                return arg => false;
            }

            BinaryExpression isNotNull = Expression.NotEqual(exp, Expression.Constant(null, exp.Type));
            MethodCallExpression method;

            if (ignoreCase)
            {
                // Convert the input string into lower case, for case insensitive comparison
                ConstantExpression stringExp = Expression.Constant(propertyValue.ToLower(), typeof(string));
                MethodInfo toLowerMethod = typeof(string).GetMethods().First(x => x.Name == "ToLower" && x.GetParameters().Length == 0);
                method = Expression.Call(Expression.Call(exp, toLowerMethod), equalsMethod, stringExp);
            }
            else
            {
                // Work with literal as presented
                ConstantExpression stringExp = Expression.Constant(propertyValue, typeof(string));
                method = Expression.Call(exp, equalsMethod, stringExp);
            }

            // Null-check result expression
            Expression resultExpr = Expression.Condition(isNotNull, method, Expression.Constant(false));
            return Expression.Lambda<Func<T, bool>>(resultExpr, pe);
        }

        /// <summary>
        /// Creates a lambda expression of Function{bool} that compares string values
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="propertyName">
        /// The name Of Parameter.
        /// </param>
        /// <param name="propertyValue">
        /// The value To Compare.
        /// </param>
        /// <param name="ignoreCase">
        /// The ignore Case.
        /// </param>
        /// <returns>
        /// The <see cref="Expression"/>.
        /// </returns>
        public static Expression<Func<T, bool>> StringStartsWith<T>(string propertyName, string propertyValue, bool ignoreCase = true)
        {
            // Parameter expression for lambda
            ParameterExpression pe = Expression.Parameter(typeof(T), "type");

            // Built lambda expression with null checking support
            Expression exp = pe.GetPropertyExpression(propertyName);
            if (exp == null)
            {
                return arg => false;
            }

            // Build string-specific logic
            MethodInfo startsWithMethod = typeof(string).GetMethod("StartsWith", new Type[] { typeof(string) });
            if (startsWithMethod == null)
            {
                return arg => false;
            }

            BinaryExpression isNotNull = Expression.NotEqual(exp, Expression.Constant(null, exp.Type));
            Expression method;

            if (ignoreCase)
            {
                // Convert the input string into lower case, for case insensitive comparison
                ConstantExpression stringExp = Expression.Constant(propertyValue.ToLower(), typeof(string));
                MethodInfo toLowerMethod = typeof(string).GetMethods().First(x => x.Name == "ToLower" && x.GetParameters().Length == 0);
                method = Expression.Call(Expression.Call(exp, toLowerMethod), startsWithMethod, stringExp);
            }
            else
            {
                // Work with literal as presented
                ConstantExpression stringExp = Expression.Constant(propertyValue, typeof(string));
                method = Expression.Call(exp, startsWithMethod, stringExp);
            }

            // Null-check result expression
            Expression resultExpr = Expression.Condition(isNotNull, method, Expression.Constant(false));
            return Expression.Lambda<Func<T, bool>>(resultExpr, pe);
        }

        /// <summary>
        /// Creates a lambda expression of OrderBy or ThenBy clause, based on whether there already exist a query expression or not
        /// </summary>
        /// <typeparam name="T">
        /// </typeparam>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <param name="descending">
        /// if set to <c>true</c> [descending].
        /// </param>
        /// <returns>
        /// The <see cref="IQueryable"/>.
        /// </returns>
        public static IQueryable<T> ThenSort<T>(this IQueryable<T> source, string propertyName, bool descending = false)
        {
            Type entityType = typeof(T);

            // Build parameter expression for lambda
            ParameterExpression p = Expression.Parameter(entityType, "p");
            Expression propertyAccess = CreateNullSafePropertyAccess(p, propertyName);
            LambdaExpression orderByExp = Expression.Lambda(propertyAccess, p);

            // Build call to Queryable.OrderBy()
            MethodCallExpression resultExp = Expression.Call(
                typeof(Queryable),
                descending ? "ThenByDescending" : "ThenBy",
                new Type[] { entityType, propertyAccess.Type },
                source.Expression,
                Expression.Quote(orderByExp));

            // Apply the sort order to query
            return source.Provider.CreateQuery<T>(resultExp);
        }
        #endregion

        #region Local

        /// <summary>
        /// Create a null-safe property access expression that checks for null values on reference types
        /// </summary>
        private static Expression CreateNullSafePropertyAccess(ParameterExpression parameter, string propertyPath)
        {
            // If it's a simple property (no dots), just return the property access
            if (!propertyPath.Contains('.'))
            {
                return Expression.Property(parameter, propertyPath);
            }

            // For nested properties, build a chained expression with null checking at each level
            string[] parts = propertyPath.Split('.');
            Expression current = parameter;

            for (int i = 0; i < parts.Length; i++)
            {
                string propertyName = parts[i];
                Type currentType = current.Type;
                PropertyInfo propInfo = currentType.GetProperty(propertyName);

                if (propInfo == null)
                {
                    throw new ArgumentException($"Property '{propertyName}' not found on type '{currentType.Name}'");
                }

                Expression propertyAccess = Expression.Property(current, propInfo);

                // If the object holding this part is a reference type that may be null, return the part's default value
                if (i > 0 && !currentType.IsValueType)
                {
                    BinaryExpression nullCheck = Expression.NotEqual(current, Expression.Constant(null, currentType));
                    Expression defaultValue = Expression.Default(propInfo.PropertyType);

                    current = Expression.Condition(nullCheck, propertyAccess, defaultValue);
                }
                else
                {
                    // The parameter itself or a value type, just continue
                    current = propertyAccess;
                }
            }

            return current;
        }

        #endregion
    }
}
