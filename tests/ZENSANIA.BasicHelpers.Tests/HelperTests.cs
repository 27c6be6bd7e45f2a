/*
 * Unit tests for the general helper library: each test builds small in-memory inputs, or temporary
 * folders on disk, calls extension and static helpers on them and asserts the exact results. The
 * tests also cover what the helpers return or throw for null, empty, missing and invalid input.
 * Two tests change process-wide state: one swaps the console writer, the other sets the static
 * Logwatch.Log sink. The folder tests create their own temp directories and delete them at the
 * end.
 */
using System.Dynamic;
using System.IO.Compression;
using System.Text;
using ZENSANIA.BasicHelpers.Extensions;
using ZENSANIA.BasicHelpers.Helpers;
using ZENSANIA.DataTransfer.DTO.Common;
using ZENSANIA.DataTransfer.DTO.DynamicQuery;
using ZENSANIA.DataTransfer.Interface;

namespace ZENSANIA.BasicHelpers.Tests;

/// <summary>
/// Target type for the conversion and sorting tests. Id and ParentId give TopologicalSort its key
/// and parent link, and the nullable Age lets both a long from an expando and a missing value map
/// onto it.
/// </summary>
public class Node
{
    public Guid Id { get; set; }
    public Guid? ParentId { get; set; }
    public string Name { get; set; }
    public int? Age { get; set; }
}

/// <summary>
/// Minimal ISelectionQuery over Person, so ApplySelect has a PropertySelection to fill.
/// </summary>
public class SelectionQuery : ISelectionQuery<Person>
{
    public PropertySelection PropertySelection { get; set; }
}

public class HelperTests
{
    [Fact]
    public void List_helpers_select_convert_sort_update_and_check_items()
    {
        var query = new SelectionQuery();
        // The anonymous projection is expected to become the property names in the order written:
        // Name, then Age.
        query.ApplySelect(p => new { p.Name, p.Age });
        Assert.Equal(["Name", "Age"], query.PropertySelection.Properties);

        // Extra has no counterpart on Node and is expected to be ignored rather than fail the
        // conversion.
        var converted = (List<Node>)new List<object> { new { Name = "a", Extra = 1 } }.ToNonAnonymousList(typeof(Node));
        Assert.Equal("a", Assert.Single(converted).Name);

        dynamic expando = new ExpandoObject();
        expando.Name = "b";
        expando.Age = 7L;
        dynamic broken = new ExpandoObject();
        broken.Age = "not a number";
        // Three cases. The expando with Age as long 7 becomes int? 7. The expando whose Age is not
        // a number comes back as a Node with null Name and Age instead of throwing. A plain
        // anonymous object is also accepted.
        var fromExpando = (List<Node>)new List<object> { expando, broken, new { Name = "c" } }.ExpandoToNonAnonymousList(typeof(Node));
        Assert.Equal([("b", (int?)7), (null, null), ("c", null)], fromExpando.Select(n => (n.Name, n.Age)));

        var root = new Node { Id = Guid.NewGuid(), Name = "root" };
        var child = new Node { Id = Guid.NewGuid(), ParentId = root.Id, Name = "child" };
        var grandChild = new Node { Id = Guid.NewGuid(), ParentId = child.Id, Name = "grandchild" };
        // The input is given children first, and the result must list each parent before its
        // child.
        var sorted = new List<Node> { grandChild, child, root }.TopologicalSort(n => n.Id, n => n.ParentId);
        Assert.Equal(["root", "child", "grandchild"], sorted.Select(n => n.Name));
        var own = new Node { Id = Guid.NewGuid(), Name = "own parent" };
        // A node that names itself as parent must still appear exactly once instead of looping or
        // being dropped.
        own.ParentId = own.Id;
        Assert.Equal(["own parent"], new List<Node> { own }.TopologicalSort(n => n.Id, n => n.ParentId).Select(n => n.Name));

        var entries = new List<Node> { root, child };
        var newRoot = new Node { Id = root.Id, Name = "new root" };
        // newRoot shares root's Id, so it replaces root at root's position, while grandChild, with
        // a new key, is appended. The null call after it must change nothing.
        entries.UpdateListEntries([newRoot, grandChild], n => n.Id);
        entries.UpdateListEntries(null, n => n.Id);
        Assert.Equal(["new root", "child", "grandchild"], entries.Select(n => n.Name));

        Assert.True(new List<int> { 1, 2 }.ContainsAny(3, 2));
        Assert.False(new List<int> { 1, 2 }.ContainsAny(3));
        Assert.False(((List<int>)null).ContainsAny(1));

        var numbers = new List<int> { 1, 2, 3, 2 };
        // Only one 2 is removed: from {1, 2, 3, 2} the first 2 and the 3 go, leaving [1, 2].
        numbers.RemoveRange([2, 3]);
        Assert.Equal([1, 2], numbers);
        ICollection<int> set = new HashSet<int> { 1, 2 };
        // Passing the set itself as the items to remove is expected to empty it rather than fail
        // while it changes.
        set.RemoveRange(set);
        Assert.Empty(set);

        Assert.True(new List<int> { 1 }.HasItems());
        Assert.False(new List<int>().HasItems());
        Assert.False(((Dictionary<int, int>)null).HasItems());
        Assert.True(new Dictionary<int, int> { [1] = 1 }.HasItems());
    }

    [Fact]
    public void EnumerableExtensions_treat_null_as_empty_and_overwrite_keys()
    {
        Assert.True(((int[])null).IsEmpty());
        Assert.True(Array.Empty<int>().IsEmpty());
        Assert.False(new[] { 1 }.IsEmpty());

        var sum = 0;
        // The null array is expected to be a no-op, so the sum stays 1 + 2 = 3.
        new[] { 1, 2 }.ForEach(i => sum += i);
        ((int[])null).ForEach(i => sum += 100);
        Assert.Equal(3, sum);

        var dict = new Dictionary<string, int>();
        dict.AddOrUpdate("a", 1);
        // A second add for the same key overwrites the value instead of throwing as Dictionary.Add
        // would.
        dict.AddOrUpdate("a", 2);
        Assert.Equal(2, dict["a"]);
    }

    [Fact]
    public void String_helpers_check_prefixes_truncate_clean_join_and_strip_html()
    {
        Assert.True("foobar".StartsWithAny("x", "foo"));
        Assert.False("foobar".StartsWithAny("bar"));
        // Whitespace input and an empty prefix list both give false.
        Assert.False(" ".StartsWithAny("x"));
        Assert.False("foo".StartsWithAny());

        // The result is capped at 8 characters including the dots, 5 letters of Hello plus "...".
        // Text already within the limit is returned unchanged.
        Assert.Equal("Hello...", "Hello world".Truncate(8));
        Assert.Equal("Hello", "Hello".Truncate(8));
        Assert.Null(((string)null).Truncate(3));

        // The leading BOM, whitespace and other text up to the start character are cut off, and
        // each of the two inputs contains only one of its listed start characters. With no start
        // characters only the BOM and whitespace go. An empty string stays empty, and non-empty
        // text without any start character throws.
        Assert.Equal("{\"a\":1}", "\uFEFF  noise {\"a\":1}".CleanForDeserialization('[', '{'));
        Assert.Equal("[1]", "x\0[1]".CleanForDeserialization('{', '['));
        Assert.Equal("text", "\uFEFF text".CleanForDeserialization());
        Assert.Equal("", "".CleanForDeserialization('{'));
        Assert.Throws<InvalidOperationException>(() => "no json".CleanForDeserialization('{'));

        // Null and whitespace-only parts are skipped, so no separator is doubled.
        Assert.Equal("a, c", StringFormatHelper.SecureJoin(", ", "a", " ", null, "c"));

        // Script and style contents are dropped whatever the tag case, and entities are decoded
        // once, so &amp;lt; ends as the text &lt;. The Regex collapses runs of spaces because the
        // test does not pin the exact spacing.
        Assert.Equal("Title x &lt; 2", System.Text.RegularExpressions.Regex.Replace(HtmlHelper.ExtractPlainText("<h1>Title</h1><script>var a=1;</script><STYLE>p{}</STYLE> x &amp;lt; 2"), " +", " "));
        Assert.Equal(string.Empty, HtmlHelper.ExtractPlainText(" "));
    }

    [Fact]
    public void StringCompareHelper_scores_similarity_by_edit_distance()
    {
        // Edit distance: k to s, e to i, plus an added g gives 3. Against an empty string the
        // distance is the other string's length.
        Assert.Equal(3, StringCompareHelper.GetDistance("kitten", "sitting"));
        Assert.Equal(4, StringCompareHelper.GetDistance("", "abcd"));
        // 0.5714 matches 1 - 3 / 7 (distance over the longer length), rounded to four places. Two
        // nulls, or null against empty, count as identical, and scores below the threshold (0.2
        // for ab, 0.5714 under 0.6) come back as 0.
        Assert.Equal(0.5714, "kitten".Similarity("sitting"));
        Assert.Equal(1, ((string)null).Similarity(null));
        Assert.Equal(1, ((string)null).Similarity(""));
        Assert.Equal(0, "ab".Similarity("abcdefghij", 0.5));
        Assert.Equal(0, "kitten".Similarity("sitting", 0.6));
        Assert.Equal(0, "abc".Similarity(null));
    }

    [Fact]
    public void ToSingleFileInfo_describes_a_real_file_and_an_assembly_version()
    {
        var dir = Directory.CreateTempSubdirectory();
        var file = new FileInfo(Path.Combine(dir.FullName, "sub", "a.txt"));
        file.Directory.Create();
        File.WriteAllText(file.FullName, "abc");

        // The path is made relative to the given base folder, so it keeps the sub folder. A plain
        // text file carries no file or module version.
        var info = file.ToSingleFileInfo(dir.FullName);
        Assert.Equal(("a.txt", 3L, ".txt"), (info.Filename, info.Size, info.FileExtension));
        // Expected content hash of the three bytes written above, as lowercase hex.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", info.FileHash);
        Assert.Equal(Path.Combine("sub", "a.txt"), info.RelativeFilePath);
        Assert.Null(info.FileVersion);
        Assert.Null(info.ModuleVersion);

        // The helper library's own assembly supplies version data, and without a base folder no
        // relative path is set.
        var assembly = new FileInfo(typeof(SimplePath).Assembly.Location).ToSingleFileInfo();
        Assert.Equal(new Version(1, 0, 0, 0), assembly.FileVersion);
        Assert.Equal(new Version(1, 0, 0, 0), assembly.ModuleVersion.Version);
        Assert.Null(assembly.RelativeFilePath);

        Assert.Throws<FileNotFoundException>(() => new FileInfo(Path.Combine(dir.FullName, "missing")).ToSingleFileInfo());
        dir.Delete(true);
    }

    [Fact]
    public async Task Streams_become_byte_arrays_and_guids_become_keys()
    {
        var bytes = Encoding.UTF8.GetBytes("stream");
        // A null stream must throw ArgumentNullException in both the sync and async forms.
        Assert.Equal(bytes, new MemoryStream(bytes).ToByteArray());
        Assert.Equal(bytes, await new MemoryStream(bytes).ToByteArrayAsync());
        Assert.Throws<ArgumentNullException>(() => ((Stream)null).ToByteArray());
        await Assert.ThrowsAsync<ArgumentNullException>(() => ((Stream)null).ToByteArrayAsync());
        var zipped = new MemoryStream();
        // leaveOpen keeps zipped usable after the GZipStream is disposed, and disposing it first
        // writes the complete compressed data before ToArray copies it.
        using (var zip = new GZipStream(zipped, CompressionLevel.Fastest, leaveOpen: true))
            zip.Write(bytes);
        // A fresh decompressing stream is built for each call because each one can be read only
        // once. It cannot seek, so this checks reading a stream of unknown length.
        Stream Unzip() => new GZipStream(new MemoryStream(zipped.ToArray()), CompressionMode.Decompress);
        Assert.Equal(bytes, Unzip().ToByteArray());
        Assert.Equal(bytes, await Unzip().ToByteArrayAsync());

        var guid = Guid.NewGuid();
        // The key is 16 bytes, the same for the same Guid and different for another Guid.
        Assert.Equal(16, guid.CreateShaKeyFromGuid().Length);
        Assert.Equal(guid.CreateShaKeyFromGuid(), guid.CreateShaKeyFromGuid());
        Assert.NotEqual(guid.CreateShaKeyFromGuid(), Guid.NewGuid().CreateShaKeyFromGuid());
    }

    [Fact]
    public void EnumHelper_lists_members_with_their_display_texts()
    {
        // Members with a Description show that text and the others their name. An undefined value
        // such as 5 falls back to its number.
        Assert.Equal(["Bright red", "Green", "Blue"], EnumHelper.GetBindableEnumValues<Colour>().Select(e => e.Name));
        Assert.Equal("5", ((Colour)5).GetDisplayText());
        // Only Green carries Obsolete, and only Red carries Description. Red's bindable entry
        // keeps the member name as StringValue and the description as Name.
        Assert.Equal([Colour.Green], EnumHelper.GetValuesWithAttribute<Colour, ObsoleteAttribute>());
        var bindable = Assert.Single(EnumHelper.GetBindableEnumValuesWithAttribute<Colour, System.ComponentModel.DescriptionAttribute>());
        Assert.Equal((Colour.Red, "Red", "Bright red"), (bindable.Value, bindable.StringValue, bindable.Name));
    }

    [Fact]
    public async Task Timing_and_scope_helpers_report_and_wait()
    {
        var console = new StringWriter();
        var original = Console.Out;
        // Console output is redirected to a StringWriter for the two stopwatches and restored
        // before asserting.
        Console.SetOut(console);
        using (new DebugStopWatch("work")) { }
        using (new DebugStopWatch("quiet", printStartLine: false)) { }
        Console.SetOut(original);
        // By default a stopwatch prints a start line and an end line with the elapsed
        // milliseconds. printStartLine false leaves only the name with the time.
        Assert.Matches(@"^Start work\s+Ende  work \(\d+ms\)\s+quiet \(\d+ms\)\s+$", console.ToString());

        var logged = new List<string>();
        // Logwatch.Log is a static sink, so this assignment stays in force for any later Logwatch
        // use in the process.
        Logwatch.Log = logged.Add;
        using (new Logwatch("scope")) { }
        var watch = Logwatch.Start("begin");
        watch.Dispose();
        // Calling Dispose and then Stop on the same watch adds only one End line, making three
        // entries in all.
        watch.Stop();
        Assert.Equal(3, logged.Count);
        Assert.Matches(@"^scope \(\d+ms\)$", logged[0]);
        Assert.Equal("begin", logged[1]);
        Assert.Matches(@"^End \(\d+ms\)$", logged[2]);

        var states = new List<bool>();
        // The delegate is called with true on construction and false on dispose. The default false
        // added inside the block sits between them.
        using (new BoolUsing(b => { states.Add(b); return b; }))
            states.Add(default);
        Assert.Equal([true, false, false], states);

        var count = 0;
        // Each poll increments count, so the wait ends on the third call.
        await TaskHelpers.WaitForCondition(() => ++count == 3);
        Assert.Equal(3, count);
        // A condition that never becomes true ends in TimeoutException after the given span, or in
        // OperationCanceledException when the token is already cancelled.
        await Assert.ThrowsAsync<TimeoutException>(() => TaskHelpers.WaitForCondition(() => false, TimeSpan.FromMilliseconds(60)));
        await Assert.ThrowsAsync<OperationCanceledException>(() => TaskHelpers.WaitForCondition(() => false, cancellationToken: new CancellationToken(true)));
    }

    [Fact]
    public void ClearDirectory_empties_a_folder_and_reports_failures()
    {
        var dir = Directory.CreateTempSubdirectory();
        File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "a");
        Directory.CreateDirectory(Path.Combine(dir.FullName, "sub", "deeper"));

        // Files and nested folders are removed but the folder itself stays. A missing folder also
        // counts as success.
        Assert.IsType<Ok>(FileSystemHelpers.ClearDirectory(dir.FullName));
        Assert.True(dir.Exists);
        Assert.Empty(dir.GetFileSystemInfos());
        Assert.IsType<Ok>(FileSystemHelpers.ClearDirectory(Path.Combine(dir.FullName, "missing")));
        // This Linux path is expected to fail with an Error result wrapping
        // UnauthorizedAccessException rather than a thrown exception.
        Assert.IsType<UnauthorizedAccessException>(Assert.IsType<Error>(FileSystemHelpers.ClearDirectory("/proc/self/fd")).Exception);
        dir.Delete();
    }
}
