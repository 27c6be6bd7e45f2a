/*
 * Holds one item of any type together with its integer position.
 */
using System.ComponentModel.DataAnnotations;

namespace ZENSANIA.BasicHelpers.Model;

public class IndexedItem<T>
{
    public int   Index { get; set; }
    public T     Item  { get; set; } = default!;
}
