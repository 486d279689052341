/*
 * Two XAML markup extensions that turn an enum type into an array of value and description pairs.
 * Each takes the type in its constructor and checks it through the private EnumType setter. On
 * ProvideValue each enumerates Enum.GetValues and pairs every value with its DescriptionAttribute
 * text, or with its member name when there is none. EnumerationChanageExtension differs only in
 * that it passes that text through LanguageHelper.GetValue before storing it.
 */
using System;
using PDFConverter.Helper;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace PDFConverter.Enums;

public class EnumerationExtension : MarkupExtension
{
    /// <summary>
    /// One item of the produced array: Value holds the boxed enum value and Description the display
    /// text.
    /// </summary>
    public class EnumerationMember
    {
        public string Description { get; set; }

        public object Value { get; set; }
    }

    private System.Type _enumType;


    public EnumerationExtension(System.Type enumType)
    {
        if (enumType == null)
            throw new System.ArgumentNullException("enumType");

        EnumType = enumType;
    }

    public System.Type EnumType
    {
        get { return _enumType; }
        // Accepts an enum or a Nullable wrapping one, and any other type throws ArgumentException;
        // assigning the current type again returns early.
        private set
        {
            if (_enumType == value)
                return;

            var enumType = System.Nullable.GetUnderlyingType(value) ?? value;

            if (enumType.IsEnum == false)
                throw new System.ArgumentException("Type must be an Enum.");

            _enumType = value;
        }
    }

    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
        return Enum.GetValues(EnumType)
         .Cast<object>()
         .Select(enumValue => new EnumerationMember
         {
             Value = enumValue,
             Description = GetDescription(enumValue),
         })
         .ToArray();
    }


    /// <summary>
    /// Looks up the public field named by the value's ToString and reads its first
    /// DescriptionAttribute, ignoring inherited ones; without the attribute the name itself is
    /// returned, so a member Red with no attribute shows as Red.
    /// </summary>
    private string GetDescription(object enumValue)
    {
        var descriptionAttribute = EnumType
            .GetField(enumValue.ToString())
            .GetCustomAttributes(typeof(DescriptionAttribute), false)
            .FirstOrDefault() as DescriptionAttribute;

        return descriptionAttribute != null
            ? descriptionAttribute.Description
            : enumValue.ToString();
    }
}

public class EnumerationChanageExtension : MarkupExtension
{
    public class EnumerationMember
    {
        public string Description { get; set; }

        public object Value { get; set; }
    }

    private System.Type _enumType;


    public EnumerationChanageExtension(System.Type enumType)
    {
        if (enumType == null)
            throw new System.ArgumentNullException("enumType");

        EnumType = enumType;
    }

    public System.Type EnumType
    {
        get { return _enumType; }
        private set
        {
            if (_enumType == value)
                return;

            var enumType = System.Nullable.GetUnderlyingType(value) ?? value;

            if (enumType.IsEnum == false)
                throw new System.ArgumentException("Type must be an Enum.");

            _enumType = value;
        }
    }

    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
        // Each Description is the attribute text or member name passed through
        // LanguageHelper.GetValue, and whatever that call returns is stored.
        return Enum.GetValues(EnumType)
         .Cast<object>()
         .Select(enumValue => new EnumerationMember
         {
             Value = enumValue,
             Description = LanguageHelper.GetValue(GetDescription(enumValue)),
         })
         .ToArray();
    }


    private string GetDescription(object enumValue)
    {
        var descriptionAttribute = EnumType
            .GetField(enumValue.ToString())
            .GetCustomAttributes(typeof(DescriptionAttribute), false)
            .FirstOrDefault() as DescriptionAttribute;

        return descriptionAttribute != null
            ? descriptionAttribute.Description
            : enumValue.ToString();
    }
}
