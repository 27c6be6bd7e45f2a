/*
 * Extension helpers for rows that are already loaded or can be enumerated. AddIncludesToList walks
 * each row and copies related objects from each include's Guid-keyed dictionary into a destination
 * property. It then runs every post-processor callback on that row. FindIndexByProperty finds the
 * zero-based position of the first item whose property, or dotted property path, equals a value.
 * It uses a compiled selector and, if anything throws, falls back to reflection through
 * GetPropertyValue. Both methods enumerate the whole source.
 */
namespace ZENSANIA.BasicHelpers.DynamicQueryHelper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using ZENSANIA.DataTransfer.DTO.DynamicQuery;

    /// <summary>
    /// Dynamic Query Extensions
    /// </summary>
    public static class DynamicQueryExtensions
    {
        /// <summary>
        /// Sets the included record into the record list.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="list">The list.</param>
        /// <param name="includes">The includes.</param>
        /// <param name="postProcessors">The post processors.</param>
        /// <returns>A task that performs the process.</returns>
        public static Task AddIncludesToList<T>(this IEnumerable<T> list, IList<QueryIncludeBase> includes, List<QueryPostProcessor<T>> postProcessors = null)
            where T : class
        {
            // Both collections may be null or empty; when both are, the list is never enumerated
            // and a completed task is returned.
            var hasIncludes = includes != null && includes.Count > 0;
            var hasPostProcessors = postProcessors != null && postProcessors.Count > 0;
            if (hasIncludes || hasPostProcessors)
            {
                // Pass the releated data
                foreach (var row in list)
                {
                    /*
                         * Handle QueryIncludeBase Process
                         */
                    if (hasIncludes)
                    {
                        foreach (var queryInclude in includes)
                        {
                            // Read the value from the specified property
                            var identificationValue = queryInclude.IDPropertyInfo?.GetValue(row);
                            // Only Guid ids are looked up; a null IDPropertyInfo, a null value or
                            // an id of any other type skips this include for this row.
                            if (identificationValue is not Guid key)
                            {
                                continue;
                            }

                            if (queryInclude.DestinationPropertyInfo == null)
                            {
                                continue;
                            }

                            // Dictionary must be a Dictionary<Guid, object> at runtime for this
                            // cast to succeed; a key that is not present leaves the destination
                            // property unchanged.
                            if (!((Dictionary<Guid, object>)queryInclude.Dictionary).TryGetValue(key, out object? value))
                            {
                                continue;
                            }

                            queryInclude.DestinationPropertyInfo?.SetValue(row, value);
                        }
                    }

                    /*
                         * Handle QueryProcessor
                         */
                    if (hasPostProcessors)
                    {
                        foreach (var postProcessor in postProcessors)
                        {
                            // Post-processors run after the includes for the same row, so they see
                            // the included values; a null ProcessEntry is skipped.
                            postProcessor.ProcessEntry?.Invoke(row);
                        }
                    }
                }
            }

            // All work above runs synchronously, so the returned task has already completed.
            return Task.CompletedTask;
        }

        public static int? FindIndexByProperty<T>(this IQueryable<T> source, string propertyName, object value) where T : class
        {
            // A null value returns null at once, so a null property can never be located by this
            // method.
            if (value == null)
            {
                return null;
            }

            // Any exception in this path, such as an unknown property name or a null object in the
            // middle of a path while the selector runs, is caught and the search is retried with
            // reflection.
            try
            {
                // Create the lambda expression for the property access
                var parameter = Expression.Parameter(typeof(T), "item");
                Expression propertyExpression;
                
                // Handle nested property paths (e.g., "Client.ClientName")
                if (propertyName.Contains('.'))
                {
                    // For nested properties, build the expression manually
                    var propertyParts = propertyName.Split('.');
                    propertyExpression = parameter;
                    
                    // Each segment is resolved against the previous segment's declared type, and
                    // no null guards are added between segments.
                    foreach (var part in propertyParts)
                    {
                        var propInfo = propertyExpression.Type.GetProperty(part);
                        if (propInfo == null)
                        {
                            throw new ArgumentException($"Property '{part}' not found on type '{propertyExpression.Type.Name}'");
                        }
                        propertyExpression = Expression.Property(propertyExpression, propInfo);
                    }
                }
                else
                {
                    // Simple property access
                    propertyExpression = Expression.Property(parameter, propertyName);
                }
                
                // Boxing to object makes IndexOf compare through object.Equals, so types must
                // agree: an int property of 5 matches a value of 5 but not 5L.
                var lambda = Expression.Lambda<Func<T, object>>(
                    Expression.Convert(propertyExpression, typeof(object)), 
                    parameter);

                // Apply that lambda expression to compare the defined the value and the value of each item in the collection
                var index = source.AsEnumerable()
                    .Select(lambda.Compile())
                    .ToList()
                    .IndexOf(value);

                GC.Collect();
                // IndexOf gives -1 when nothing matches, and this becomes null; a match on the
                // third item returns 2.
                return index != -1 ? index : (int?)null;
            }
            catch (Exception)
            {
                // Alternatively, just use the for-loop technique for manual separation the selected data
                var list = source.ToList();

                // Handle nested property paths in fallback method
                for (var i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    // Unreadable paths give null here, and because value is non-null, such items
                    // never match.
                    var propertyValue = GetPropertyValue(item, propertyName);
                    if (object.Equals(propertyValue, value))
                    {
                        return i;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Walks a dotted path using each object's runtime type, so "Client.ClientName" reads
        /// obj.Client and then its ClientName. It returns null instead of throwing for a null
        /// object, a null intermediate value or an unknown segment.
        /// </summary>
        private static object? GetPropertyValue(object obj, string propertyPath)
        {
            if (obj == null)
            {
                return null;
            }

            var currentValue = obj;
            var propertyParts = propertyPath.Split('.');

            foreach (var part in propertyParts)
            {
                if (currentValue == null)
                {
                    return null;
                }

                var propInfo = currentValue.GetType().GetProperty(part);
                if (propInfo == null)
                {
                    return null;
                }

                currentValue = propInfo.GetValue(currentValue);
            }

            return currentValue;
        }
    }
}
