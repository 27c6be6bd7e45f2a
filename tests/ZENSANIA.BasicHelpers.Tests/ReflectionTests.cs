/*
 * Tests for the reflection helpers: member names from expression trees, dotted property paths
 * resolved to PropertyInfo chains, expressions and values, and members and attributes read, set
 * and invoked by name. Most cases use the Person and Colour models. Each checks the result for a
 * valid name and the null, false or exception for an unknown one. The shared Ann is only read; the
 * test that renames a person uses its own Sample copy.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using ZENSANIA.BasicHelpers.Extensions;
using ZENSANIA.BasicHelpers.Helpers;
using ZENSANIA.BasicHelpers.Model;

namespace ZENSANIA.BasicHelpers.Tests;

public class ReflectionTests
{
    private static readonly Person Ann = Person.Sample()[0];

    [Fact]
    public void DynamicExtensions_resolve_member_names_paths_and_lambdas()
    {
        Expression<Func<Person, object>> boxed = p => p.Age;
        Expression<Func<Person, string>> named = p => p.Name;
        // Boxing p.Age to object wraps the member in a conversion node, which GetMemberName is
        // expected to see through. A constant has no member and throws.
        Assert.Equal("Age", boxed.Body.GetMemberName());
        Assert.Equal("Name", named.Body.GetMemberName());
        Assert.Throws<NotSupportedException>(() => Expression.Constant(1).GetMemberName());

        // A dotted path resolves to the last property's PropertyInfo. An unknown segment or an
        // empty path gives null.
        Assert.Equal(typeof(Address).GetProperty("City"), typeof(Person).GetNestedProperty("Address.City"));
        Assert.Null(typeof(Person).GetNestedProperty("Address.Street"));
        Assert.Null(typeof(Person).GetNestedProperty(""));

        var p = Expression.Parameter(typeof(Person));
        // The returned member-access chain compiles into a working getter. An unknown segment
        // yields null instead of an expression.
        var city = Expression.Lambda<Func<Person, string>>(p.GetPropertyExpression("Address.City"), p).Compile();
        Assert.Equal("Berlin", city(Ann));
        Assert.Null(p.GetPropertyExpression("Address.Street"));

        Assert.Equal("Name", named.GetPropertyInfoFromExpression().Name);
        // Only a direct property of the parameter is accepted: a method call, a field and a nested
        // property each throw ArgumentException.
        Assert.Throws<ArgumentException>(() => ((Expression<Func<Person, string>>)(x => x.Greet("a"))).GetPropertyInfoFromExpression());
        Assert.Throws<ArgumentException>(() => ((Expression<Func<Person, int>>)(x => x.Field)).GetPropertyInfoFromExpression());
        Assert.Throws<ArgumentException>(() => ((Expression<Func<Person, string>>)(x => x.Address.City)).GetPropertyInfoFromExpression());

        // The check is made on the property's type, string, which implements IEnumerable<char>.
        Assert.True(DynamicExtensions.ImplementsInterface<IEnumerable<char>>(typeof(Person).GetProperty("Name")));
        Assert.False(DynamicExtensions.ImplementsInterface<IDisposable>(typeof(Person).GetProperty("Name")));
    }

    [Fact]
    public void PropertyPath_splits_the_path_and_resolves_its_chain()
    {
        // The path splits into the prefix Path and the final PropertyName, and the chain holds one
        // PropertyInfo per segment.
        var path = new PropertyPath("Address.City");
        Assert.True(path.IsPath);
        Assert.Equal("Address", path.Path);
        Assert.Equal("City", path.PropertyName);
        Assert.Equal(typeof(Address).GetProperty("City"), path.GetPropertyInfo<Person>());
        Assert.Equal(2, path.PropertyInfoChain.Count);

        var plain = new PropertyPath("Name");
        Assert.False(plain.IsPath);
        Assert.Equal(string.Empty, plain.Path);
        // An unknown segment makes both the chain and the final property null.
        var missing = new PropertyPath("Address.Street");
        Assert.Null(missing.BuildPropertyInfoChain<Person>());
        Assert.Null(missing.GetPropertyInfo<Person>());
    }

    [Fact]
    public void SimplePath_reads_nested_values_case_insensitively_and_converts_them()
    {
        // Names match case-insensitively, and a blank path returns the object itself. A null
        // intermediate, such as Bob's missing Address, yields null rather than throwing.
        Assert.Equal("Berlin", SimplePath.Get(Ann, "address.city"));
        Assert.Same(Ann, SimplePath.Get(Ann, " "));
        Assert.Null(SimplePath.Get(Person.Sample()[1], "Address.City"));
        // The generic form converts int 30 to "30" or to long?, "blue" to Colour.Blue ignoring
        // case, and long 1 to Green by underlying value.
        Assert.Equal("30", SimplePath.Get<string>(Ann, "Age"));
        Assert.Equal(30L, SimplePath.Get<long?>(Ann, "Age"));
        Assert.Equal(Colour.Blue, SimplePath.Get<Colour>(new { C = "blue" }, "C"));
        Assert.Equal(Colour.Green, SimplePath.Get<Colour>(new { C = 1L }, "C"));
        // The default is used when conversion fails ("Ann" is not an int) or when the value is
        // null (Bob's Score).
        Assert.Equal(-1, SimplePath.Get(Ann, "Name", -1));
        Assert.Equal(5, SimplePath.Get(Person.Sample()[1], "Score", 5));

        Assert.True(SimplePath.TryGet(Ann, "Address.City", out var value));
        Assert.Equal("Berlin", value);
        // An unknown nested name makes TryGet return false with a null value, while Get throws
        // ArgumentException for an unknown name.
        Assert.False(SimplePath.TryGet(Ann, "Address.Street", out value));
        Assert.Null(value);
        Assert.Throws<ArgumentException>(() => SimplePath.Get(Ann, "Nope"));
    }

    [Fact]
    public void ReflectionExtensions_read_set_and_invoke_members_by_name()
    {
        var person = Person.Sample()[0];
        var name = typeof(Person).GetProperty("Name");
        Assert.Equal("the name", name.GetCustomAttribute<DescriptionAttribute>().Description);
        Assert.True(name.HasAttribute<DescriptionAttribute>());
        Assert.False(typeof(Person).GetProperty("Age").HasAttribute<DescriptionAttribute>());
        Assert.NotNull(typeof(Colour).GetField("Green").GetCustomAttribute<ObsoleteAttribute>());
        Assert.NotNull(((System.Reflection.MemberInfo)typeof(Colour)).GetCustomAttribute<DescriptionAttribute>());

        // Both the test's own type and a framework type are found by full name, and an unknown
        // name gives null.
        Assert.Equal(typeof(Person), ReflectionExtensions.GetTypeFromAppdomian("ZENSANIA.BasicHelpers.Tests.Person"));
        Assert.Equal(typeof(Guid), ReflectionExtensions.GetTypeFromAppdomian("System.Guid"));
        Assert.Null(ReflectionExtensions.GetTypeFromAppdomian("No.Such.Type"));

        // Lookup by name ignores case and reaches the private Secret. An empty name gives null.
        Assert.Equal(30, person.GetValue("age"));
        Assert.Equal("hidden", person.GetValue("secret"));
        Assert.Null(person.GetValue(""));
        person.SetValue("Name", "Eve");
        // SetValue ignores an unknown name, and InvokeMethod returns null for one, instead of
        // throwing.
        person.SetValue("Nope", 1);
        Assert.Equal("Eve greets Bob", person.InvokeMethod("Greet", "Bob"));
        Assert.Null(person.InvokeMethod("Nope"));

        Assert.True(typeof(List<int>).ImplementsInterface<IEnumerable<int>>());
        Assert.False(typeof(Person).ImplementsInterface<IDisposable>());
        Assert.True(ReflectionExtensions.ImplementsInterface<IEnumerable<char>>(typeof(Person).GetProperty("Name")));
        Assert.True(typeof(Person).TryGetProperty("Age", out var age));
        Assert.Equal("Age", age.Name);
        Assert.False(typeof(Person).TryGetProperty("Nope", out _));
    }

    [Fact]
    public void AttributeExtensions_and_GeneralExtensions_read_attributes_convert_and_read_private_values()
    {
        // The selector reads from the attribute when present. A missing attribute, or a null Type
        // or PropertyInfo, gives null.
        Assert.Equal("a colour", typeof(Colour).GetAttributeValue((DescriptionAttribute a) => a.Description));
        Assert.Null(typeof(Person).GetAttributeValue((DescriptionAttribute a) => a.Description));
        Assert.Null(((Type)null).GetAttributeValue((DescriptionAttribute a) => a.Description));
        Assert.Equal("the name", typeof(Person).GetProperty("Name").GetAttributeValue((DescriptionAttribute a) => a.Description));
        Assert.Null(((System.Reflection.PropertyInfo)null).GetAttributeValue((DescriptionAttribute a) => a.Description));

        // As converts when it can and returns default(int), 0, for text that is not a number. It
        // passes an already matching reference through unchanged and keeps null as null.
        Assert.Equal(42, "42".As<int>());
        Assert.Equal(0, "x".As<int>());
        Assert.Same(Ann, ((object)Ann).As<Person>());
        Assert.Null(((object)null).As<string>());

        // Only non-public properties are read: public Name throws ArgumentException, and a null
        // instance throws ArgumentNullException.
        Assert.Equal("hidden", Ann.GetPrivatePropertyValue("Secret"));
        Assert.Throws<ArgumentException>(() => Ann.GetPrivatePropertyValue("Name"));
        Assert.Throws<ArgumentNullException>(() => ((Person)null).GetPrivatePropertyValue("Secret"));
    }
}
