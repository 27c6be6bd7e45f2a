/*
 * Model types whose members give the tests an attribute-tagged property, nullable and nested
 * values, a public field, a private property, a method, and an enum with type and member
 * attributes.
 */
using System.ComponentModel;

namespace ZENSANIA.BasicHelpers.Tests;

public class Address
{
    public string City { get; set; }
}

public class Person
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid? ParentId { get; set; }
    [Description("the name")]
    public string Name { get; set; }
    public int Age { get; set; }
    public int? Score { get; set; }
    public Address Address { get; set; }
    public object Tag { get; set; }
    public int Field;
    private string Secret { get; set; } = "hidden";

    public string Greet(string other) => $"{Name} greets {other}";

    /// <summary>
    /// Builds new instances on each call, so a test that mutates one affects no other. Bob has no
    /// Address and a null Score, and the last person has a null Name.
    /// </summary>
    public static List<Person> Sample() =>
    [
        new() { Name = "Ann", Age = 30, Score = 7, Address = new Address { City = "Berlin" } },
        new() { Name = "Bob", Age = 25, Score = null },
        new() { Name = "Cid", Age = 30, Score = 3, Address = new Address { City = "Aachen" } },
        new() { Name = null, Age = 25, Score = 9, Address = new Address { City = "Zurich" } },
    ];
}

[Description("a colour")]
public enum Colour
{
    [Description("Bright red")] Red,
    [Obsolete] Green,
    Blue
}
