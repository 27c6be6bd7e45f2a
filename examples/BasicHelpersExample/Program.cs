// Sorts and filters a small list through DynamicOperations, naming the properties as strings.
using ZENSANIA.BasicHelpers.DynamicQueryHelper;
using ZENSANIA.DataTransfer.DTO.DynamicQuery;

var files = new List<Entry>
{
    new("report.docx", 120),
    new("photo.jpg", 2048),
    new("notes.txt", 4),
    new("Photo-backup.jpg", 2050),
}.AsQueryable();

// With a threshold of 100, the 4 KB notes.txt falls out of the list. The sort uses SizeKb
// descending, so if the filter keeps the three larger entries they print as 2050, 2048 and then
// 120.
var bigOnes = files.Where(DynamicOperations.Matches<Entry>("SizeKb", 100, QueryWhere.PredicateOperator.GreaterThan))
                   .Sort("SizeKb", descending: true);
foreach (var entry in bigOnes)
    Console.WriteLine($"{entry.Name} ({entry.SizeKb} KB)");

// The search term is upper case while the data holds photo.jpg and Photo-backup.jpg, so both
// entries appear only if StringContains compares without regard to case.
foreach (var entry in files.Where(DynamicOperations.StringContains<Entry>("Name", "PHOTO")).Sort("Name"))
    Console.WriteLine($"matches 'photo': {entry.Name}");

record Entry(string Name, int SizeKb);
