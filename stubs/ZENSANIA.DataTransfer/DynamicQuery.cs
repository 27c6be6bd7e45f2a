/*
 * Stand-in for ZENSANIA.DataTransfer's dynamic query DTOs and the selection query interface, with
 * only the members ZENSANIA.BasicHelpers calls.
 */
using System.Reflection;

namespace ZENSANIA.DataTransfer.DTO.DynamicQuery
{
    public class QueryWhere
    {
        public enum PredicateOperator
        {
            IsEqual,
            IsNotEqual,
            LessThan,
            LessThanOrEqual,
            GreaterThan,
            GreaterThanOrEqual,
            StartsWith,
            EndsWith,
            Contains
        }

        public PredicateOperator Operator { get; set; }

        public bool IgnoreCase { get; set; }
    }

    public class QueryIncludeBase
    {
        public PropertyInfo? IDPropertyInfo { get; set; }

        public PropertyInfo? DestinationPropertyInfo { get; set; }

        /// <summary>Holds a Dictionary&lt;Guid, object&gt; of the related records by their ID.</summary>
        public object Dictionary { get; set; } = new Dictionary<Guid, object>();
    }

    public class QueryPostProcessor<T>
    {
        public Action<T>? ProcessEntry { get; set; }
    }

    public class PropertySelection
    {
        public List<string>? Properties { get; set; }
    }
}

namespace ZENSANIA.DataTransfer.Interface
{
    using ZENSANIA.DataTransfer.DTO.DynamicQuery;

    public interface ISelectionQuery<T>
    {
        PropertySelection? PropertySelection { get; set; }
    }
}
