/*
 * Tests the helpers that sort, filter, match and look up by property name or dotted path, on a
 * small in-memory sample of Person. People is shared and only read; the include test builds its
 * own list because it changes entries. IncludeQuery adds Include calls that only mark the
 * expression tree, so GetIncludedProperties has something to find.
 */
using System.Linq.Expressions;
using ZENSANIA.BasicHelpers.DynamicQueryHelper;
using ZENSANIA.BasicHelpers.Extensions;
using ZENSANIA.DataTransfer.DTO.DynamicQuery;
using Op = ZENSANIA.DataTransfer.DTO.DynamicQuery.QueryWhere.PredicateOperator;

namespace ZENSANIA.BasicHelpers.Tests;

/// <summary>
/// Each Include wraps a call to itself around the current query expression, with the lambda quoted
/// or the path as a constant, and hands it to the provider. The tests only read the tree and never
/// enumerate it.
/// </summary>
public static class IncludeQuery
{
    public static IQueryable<T> Include<T, TProp>(this IQueryable<T> q, Expression<Func<T, TProp>> path) =>
        q.Provider.CreateQuery<T>(Expression.Call(null, ((Func<IQueryable<T>, Expression<Func<T, TProp>>, IQueryable<T>>)Include).Method, q.Expression, Expression.Quote(path)));

    public static IQueryable<T> Include<T>(this IQueryable<T> q, string path) =>
        q.Provider.CreateQuery<T>(Expression.Call(null, ((Func<IQueryable<T>, string, IQueryable<T>>)Include).Method, q.Expression, Expression.Constant(path)));
}

public class DynamicQueryTests
{
    private static readonly IQueryable<Person> People = Person.Sample().AsQueryable();

    /// <summary>
    /// Null names become "-", so the expected arrays can show them.
    /// </summary>
    private static string[] Names(IEnumerable<Person> people) => people.Select(p => p.Name ?? "-").ToArray();

    [Fact]
    public void Sort_and_ThenSort_order_by_name_and_by_dotted_path_with_a_null_nested_object()
    {
        // Ann and Cid both match IsEqual 30 below, so ThenSort settles their tie: Ann before Cid
        // ascending, Cid before Ann descending.
        Assert.Equal(["-", "Bob", "Ann", "Cid"], Names(People.Sort("Age").ThenSort("Name")));
        Assert.Equal(["Cid", "Ann", "Bob", "-"], Names(People.Sort("Age", descending: true).ThenSort("Name", descending: true)));
        Assert.Equal(["Bob", "Cid", "Ann", "-"], Names(People.Sort("Address.City")));
        // Sorting by Address.City must cope with an entry whose Address is null. The path
        // Address.Street, by contrast, must throw ArgumentException here, while
        // FindIndexByProperty gives null for it.
        Assert.Throws<ArgumentException>(() => People.Sort("Address.Street"));
    }

    [Fact]
    public void DistinctBy_keeps_the_first_item_of_each_value()
    {
        // Worked case: Cid shares 30 with Ann, so Cid is dropped. The unnamed entry fails IsEqual
        // 30 yet is dropped too, so it must share Bob's age. Only the first of each value
        // survives.
        Assert.Equal(["Ann", "Bob"], Names(People.DistinctBy("Age")));
    }

    [Theory]
    [InlineData(Op.IsEqual, 30, "Ann,Cid")]
    [InlineData(Op.IsNotEqual, 30, "Bob,-")]
    [InlineData(Op.LessThan, 30, "Bob,-")]
    [InlineData(Op.LessThanOrEqual, 25, "Bob,-")]
    [InlineData(Op.GreaterThan, 25, "Ann,Cid")]
    [InlineData(Op.GreaterThanOrEqual, 30, "Ann,Cid")]
    [InlineData(Op.Contains, 30, "Ann,Bob,Cid,-")]
    public void Matches_compares_a_plain_property_with_each_operator(Op op, int value, string expected)
    {
        // Contains on the integer Age is expected to match every entry rather than filter.
        Assert.Equal(expected, string.Join(",", Names(People.Where(DynamicOperations.Matches<Person>("Age", value, op)))));
    }

    [Fact]
    public void Matches_and_Equals_convert_the_value_to_the_property_type()
    {
        // The long arguments 30L and 5L must be converted to the property's type before comparing.
        // A null value must match only the entry whose Score is null, which is Bob.
        Assert.Equal(["Ann", "Cid"], Names(People.Where(DynamicOperations.Matches<Person>("Age", 30L, Op.IsEqual))));
        Assert.Equal(["Ann", "-"], Names(People.Where(DynamicOperations.Matches<Person>("Score", 5L, Op.GreaterThan))));
        Assert.Equal(["Bob"], Names(People.Where(DynamicOperations.Equals<Person>("Score", null))));
        Assert.Equal(["Cid"], Names(People.Where(p => p.Address != null).Where(DynamicOperations.Equals<Person>("Address.City", "Aachen"))));
    }

    [Fact]
    public void String_predicates_honour_ignoreCase_and_never_match_null()
    {
        // ignoreCase defaults to true: "NN" finds Ann and "ci" finds Cid only while case is
        // ignored.
        Assert.Equal(["Ann"], Names(People.Where(DynamicOperations.StringContains<Person>("Name", "NN"))));
        Assert.Empty(People.Where(DynamicOperations.StringContains<Person>("Name", "NN", ignoreCase: false)));
        Assert.Equal(["Bob"], Names(People.Where(DynamicOperations.StringMatches<Person>("Name", "BOB"))));
        Assert.Empty(People.Where(DynamicOperations.StringMatches<Person>("Name", "BOB", ignoreCase: false)));
        Assert.Equal(["Cid"], Names(People.Where(DynamicOperations.StringStartsWith<Person>("Name", "ci"))));
        Assert.Equal(["Cid"], Names(People.Where(DynamicOperations.StringStartsWith<Person>("Name", "Ci", false))));
        Assert.Empty(People.Where(DynamicOperations.StringStartsWith<Person>("Name", "ci", false)));
    }

    [Fact]
    public void String_predicates_on_an_unknown_property_are_always_false()
    {
        // A property that does not exist must give a predicate that is false for every entry, not
        // an exception.
        Assert.Empty(People.Where(DynamicOperations.StringContains<Person>("Nope", "a")));
        Assert.Empty(People.Where(DynamicOperations.StringMatches<Person>("Nope", "a")));
        Assert.Empty(People.Where(DynamicOperations.StringStartsWith<Person>("Nope", "a")));
    }

    [Theory]
    [InlineData(Op.LessThan, 1, 2, true)]
    [InlineData(Op.LessThanOrEqual, 2, 2, true)]
    [InlineData(Op.IsEqual, 2, 3, false)]
    [InlineData(Op.IsNotEqual, 2, 3, true)]
    [InlineData(Op.GreaterThan, 2, 2, false)]
    [InlineData(Op.GreaterThanOrEqual, 3, 2, true)]
    [InlineData(Op.Contains, 2, 2, true)]
    public void MatchInt_MatchDecimal_and_MatchDouble_compare_by_the_operator(Op op, int left, int right, bool expected)
    {
        var where = new QueryWhere { Operator = op };
        // The int arguments widen to decimal and double, and all three helpers must agree.
        Assert.Equal(expected, DynamicOperations.MatchInt(left, right, where));
        Assert.Equal(expected, DynamicOperations.MatchDecimal(left, right, where));
        Assert.Equal(expected, DynamicOperations.MatchDouble(left, right, where));
    }

    [Fact]
    public void A_null_left_value_never_matches()
    {
        var where = new QueryWhere { Operator = Op.IsNotEqual };
        Assert.False(DynamicOperations.MatchInt(null, 1, where));
        Assert.False(DynamicOperations.MatchDecimal(null, 1, where));
        Assert.False(DynamicOperations.MatchDouble(null, 1, where));
        // Even IsNotEqual is expected to be false when the left value is null.
        Assert.False(DynamicOperations.StringMatch(null, "a", new QueryWhere { Operator = Op.IsNotEqual, IgnoreCase = true }));
    }

    [Theory]
    [InlineData(Op.IsEqual, true, "Hello", "hello", true)]
    [InlineData(Op.IsEqual, false, "Hello", "hello", false)]
    [InlineData(Op.IsNotEqual, false, "Hello", "hello", true)]
    [InlineData(Op.StartsWith, true, "Hello", "HE", true)]
    [InlineData(Op.EndsWith, false, "Hello", "LO", false)]
    [InlineData(Op.Contains, true, "Hello", "ELL", true)]
    [InlineData(Op.LessThan, false, "Hello", "ell", true)]
    public void StringMatch_compares_by_the_operator_and_case(Op op, bool ignoreCase, string left, string right, bool expected)
    {
        // The LessThan case expects "Hello" below "ell" with case kept. That fits an ordinal
        // comparison ('H' is 72, 'e' is 101); a culture comparison would put "ell" first.
        Assert.Equal(expected, DynamicOperations.StringMatch(left, right, new QueryWhere { Operator = op, IgnoreCase = ignoreCase }));
    }

    [Fact]
    public async Task AddIncludesToList_fills_related_records_and_runs_post_processors()
    {
        var people = Person.Sample();
        var berlin = new Address { City = "Paris" };
        var include = new QueryIncludeBase
        {
            IDPropertyInfo = typeof(Person).GetProperty("Id"),
            DestinationPropertyInfo = typeof(Person).GetProperty("Address"),
            Dictionary = new Dictionary<Guid, object> { [people[1].Id] = berlin },
        };
        var notAGuid = new QueryIncludeBase { IDPropertyInfo = typeof(Person).GetProperty("Name"), DestinationPropertyInfo = typeof(Person).GetProperty("Tag") };
        var seen = new List<Person>();

        // Only the entry whose Id is a key in Dictionary gets that Address object, and the others
        // keep theirs. The second include has a string ID property and no Dictionary, and must
        // change nothing. The post-processor must see every entry in list order.
        await people.AddIncludesToList([include, notAGuid], [new QueryPostProcessor<Person> { ProcessEntry = seen.Add }]);

        Assert.Same(berlin, people[1].Address);
        Assert.Equal("Berlin", people[0].Address.City);
        Assert.All(people, p => Assert.Null(p.Tag));
        Assert.Equal(people, seen);
    }

    [Fact]
    public void FindIndexByProperty_finds_by_name_or_dotted_path_and_gives_null_when_absent()
    {
        // The index is a position in source order. A missing value, a null value and an
        // unresolvable path all give null.
        Assert.Equal(2, People.FindIndexByProperty("Name", "Cid"));
        Assert.Equal(3, People.FindIndexByProperty("Address.City", "Zurich"));
        Assert.Null(People.FindIndexByProperty("Name", "Zoe"));
        Assert.Null(People.FindIndexByProperty("Name", null));
        Assert.Null(People.FindIndexByProperty("Address.Street", "x"));
    }

    [Fact]
    public void GetIncludedProperties_lists_includes_by_lambda_and_by_string()
    {
        // The expected result has one entry per top-level property, Tag before Address. Address
        // appears once although two includes name it, and neither City nor the Where adds
        // anything.
        var query = People.Where(p => p.Age > 1).Include(p => p.Address).Include("Tag").Include("Address.City");
        Assert.Equal(["Tag", "Address"], query.GetIncludedProperties().Select(p => p.Name));
        Assert.Empty(People.GetIncludedProperties());
    }
}
