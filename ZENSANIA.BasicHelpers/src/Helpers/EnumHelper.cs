/*
 * Builds lists of enum members wrapped in BindableEnum and reads their display texts.
 * GetDisplayText prefers a DescriptionAttribute on the member and falls back to its name, while
 * GetValuesWithAttribute keeps only members marked with a given attribute, which the bindable
 * variant then wraps.
 */
using System.ComponentModel;
using System.Reflection;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class EnumHelper
{
    public static List<BindableEnum<TEnum>> GetBindableEnumValues<TEnum>()
        where TEnum : struct, Enum
    {
        return Enum.GetValues(typeof(TEnum)).OfType<TEnum>().Select(x => new BindableEnum<TEnum>(x)).ToList();
    }

    public static List<BindableEnum<TEnum>> GetBindableEnumValuesWithAttribute<
        TEnum,
        TAttribute
    >()
        where TAttribute : Attribute
        where TEnum : struct, Enum
    {
        return GetValuesWithAttribute<TEnum, TAttribute>().Select(x => new BindableEnum<TEnum>(x)).ToList();
    }

    public static string GetDisplayText<TEnum>(this TEnum value)
        where TEnum : struct, Enum
    {
        // A value with no declared member, such as a cast number or a flags combination, gets an
        // empty array and so falls back to ToString.
        MemberInfo[] memInfo = typeof(TEnum).GetMember(value.ToString());
        if (memInfo.Length > 0)
        {
            var attributes = memInfo[0].GetCustomAttributes(typeof (DescriptionAttribute), false);
            if (attributes.Any())
            {
                return ((DescriptionAttribute)attributes.ElementAt(0)).Description;
            }
        }

        return value.ToString();
    }

    public static TEnum[] GetValuesWithAttribute<TEnum, TAttribute>()
        where TAttribute : Attribute
        where TEnum : struct, Enum
    {
        Type attributeType = typeof(TAttribute);
        // Enum members are the public static fields of the enum type, so the instance field
        // holding the value is skipped.
        return typeof (TEnum)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where( field => field.IsDefined(attributeType, false))
            .Select(field => (TEnum) field.GetValue(null))
            .ToArray();
    }
}
