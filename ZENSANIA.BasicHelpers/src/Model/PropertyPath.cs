/*
 * Splits a dotted property path into its name segments and resolves them by reflection against a
 * root type T, each segment's property type feeding the next lookup. The constructor fixes only
 * the names, BuildPropertyInfoChain fills PropertyInfoChain, and GetPropertyInfo returns the last
 * entry of that stored chain once it has items.
 */
using System.Reflection;
using ZENSANIA.BasicHelpers.Extensions;



namespace ZENSANIA.BasicHelpers.Model;

public class PropertyPath
{
    public string CompletePath { get; private set; }
    public bool IsPath { get; private set; }
    public string Path { get; private set; }
    public List<PropertyInfo> PropertyInfoChain { get; private set; }
    public string PropertyName { get; private set; }
    public string[] PropertyNameChain { get; private set; }

    public PropertyPath(string propertyPath)
    {
        this.CompletePath = propertyPath;
        this.PropertyNameChain = propertyPath.Split('.');
        // For "A.B.C" the chain is A, B, C, Path becomes "A.B", IsPath is true and PropertyName is
        // "C"; for "Name" Path is empty and IsPath false.
        this.Path = this.PropertyNameChain.Length > 1 ? string.Join(".", this.PropertyNameChain.Take(this.PropertyNameChain.Length - 1)) : string.Empty;
        this.IsPath = this.PropertyNameChain.Length > 1;
        this.PropertyName = this.PropertyNameChain.Last();
    }
    public List<PropertyInfo>? BuildPropertyInfoChain<T>()
    {
        if (!PropertyNameChain.HasItems())
            return new List<PropertyInfo>();

        if (PropertyInfoChain.HasItems())
            return PropertyInfoChain;

        this.PropertyInfoChain = new List<PropertyInfo>();
        var type = typeof(T);
        foreach (var propertyName in PropertyNameChain)
        {
            var property = type.GetProperty(propertyName);
            if (property == null)
            {
                // A partial chain is not kept, so a later call does not take it for the whole path.
                PropertyInfoChain.Clear();
                return null;
            }

            PropertyInfoChain.Add(property);
            // The next segment is looked up on this property's type, so each step descends one
            // level.
            type = property.PropertyType;
        }

        return PropertyInfoChain;
    }
    public PropertyInfo? GetPropertyInfo<T>()
    {
        if (PropertyInfoChain.HasItems())
            return PropertyInfoChain.Last();

        var chain = this.BuildPropertyInfoChain<T>();
        return chain?.LastOrDefault();
    }
}
