/*
 * Wraps one enum value with its display text and member name string, so bound lists can show one
 * and store the other.
 */
namespace ZENSANIA.BasicHelpers.Helpers;

public class BindableEnum<TEnum> where TEnum : struct, Enum
{
    public string Name { get; }

    public string StringValue { get; set; }

    public TEnum Value { get; }

    public BindableEnum()
    {
    }

    public BindableEnum(TEnum enumValue)
    {
        Value = enumValue;
        Name = EnumHelper.GetDisplayText(enumValue);

        StringValue = enumValue.ToString();
    }
}
