// Stand-in for part of the Xamarin.Forms package (the XAML type converters): turns attribute strings into the
// values of the property types the app's XAML sets (numbers, bools, enums and flags, Color, Thickness,
// CornerRadius, LayoutOptions, GridLength and row/column definitions, ImageSource, named font sizes, Keyboard,
// Type, TimeSpan, Uri, Point, Easing, Brush, lists of strings...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Turns an attribute string into a value of the target type by testing the type in a fixed
    /// order: enums, bool, named font sizes, primitives, layout structs, static members, grid
    /// lengths, Type, TimeSpan, Uri, Brush and string lists, with TypeConversion.TryConvert as the
    /// last try. Format, argument, overflow and cast errors, and strings that match nothing (such
    /// as a three-number Thickness), become a XamlParseException that carries the element.
    /// </summary>
    internal static class XamlValues
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Converts s to type; el gives the xmlns prefixes (for Type values), memberName and ownerType the named font sizes.</summary>
        public static object FromString(string s, Type type, XElement el, string memberName = null, Type ownerType = null)
        {
            if (type == typeof(string) || type == typeof(object))
                return s;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            var text = s.Trim();
            try
            {
                if (under.IsEnum)
                    return Enum.Parse(under, text, true);
                if (under == typeof(bool))
                    return bool.Parse(text);
                if (under == typeof(double) && memberName == "FontSize" && !double.TryParse(text, NumberStyles.Float, Inv, out _) &&
                    Enum.TryParse(text, true, out NamedSize named))
                    return Device.GetNamedSize(named, ownerType ?? typeof(Label));
                if (under.IsPrimitive || under == typeof(decimal))
                    return Convert.ChangeType(text, under, Inv);
                if (under == typeof(Color))
                    return ParseColor(text);
                if (under == typeof(Thickness))
                {
                    var n = Numbers(text);
                    switch (n.Length)
                    {
                        case 1: return new Thickness(n[0]);
                        case 2: return new Thickness(n[0], n[1]);
                        case 4: return new Thickness(n[0], n[1], n[2], n[3]);
                    }
                }
                if (under == typeof(CornerRadius))
                {
                    var n = Numbers(text);
                    if (n.Length == 1) return new CornerRadius(n[0]);
                    if (n.Length == 4) return new CornerRadius(n[0], n[1], n[2], n[3]);
                }
                if (under == typeof(Point))
                {
                    var n = Numbers(text);
                    if (n.Length == 2) return new Point(n[0], n[1]);
                }
                if (under == typeof(Size))
                {
                    var n = Numbers(text);
                    if (n.Length == 2) return new Size(n[0], n[1]);
                }
                if (under == typeof(Rect))
                {
                    var n = Numbers(text);
                    if (n.Length == 4) return new Rect(n[0], n[1], n[2], n[3]);
                }
                if (under == typeof(LayoutOptions) || under == typeof(Easing) || under == typeof(Keyboard))
                    return StaticMember(under, text);
                if (under == typeof(GridLength))
                    return ParseGridLength(text);
                if (under == typeof(RowDefinitionCollection))
                {
                    var rows = new RowDefinitionCollection();
                    foreach (var part in text.Split(','))
                        rows.Add(new RowDefinition { Height = ParseGridLength(part) });
                    return rows;
                }
                if (under == typeof(ColumnDefinitionCollection))
                {
                    var columns = new ColumnDefinitionCollection();
                    foreach (var part in text.Split(','))
                        columns.Add(new ColumnDefinition { Width = ParseGridLength(part) });
                    return columns;
                }
                if (under == typeof(Type))
                    return XamlLoader.ResolveTypeName(text, el);
                if (under == typeof(TimeSpan))
                    return TimeSpan.Parse(text, Inv);
                if (under == typeof(Uri))
                    return new Uri(text, UriKind.RelativeOrAbsolute);
                if (under == typeof(Brush))
                    return new SolidColorBrush(ParseColor(text));
                if (under.IsAssignableFrom(typeof(List<string>)))
                    return text.Split(',').Select(p => p.Trim()).ToList();
                object value = s;
                if (TypeConversion.TryConvert(ref value, under))
                    return value;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                throw new XamlParseException($"Cannot convert \"{s}\" into {type}", el, e);
            }
            throw new XamlParseException($"Cannot convert \"{s}\" into {type}", el);
        }

        static double[] Numbers(string text) =>
            text.Split(text.Contains(",") ? new[] { ',' } : new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => double.Parse(p.Trim(), NumberStyles.Float, Inv)).ToArray();

        static object StaticMember(Type type, string name)
        {
            var dot = name.LastIndexOf('.');
            if (dot >= 0)
                name = name.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(name, flags);
            if (field != null && type.IsAssignableFrom(field.FieldType))
                return field.GetValue(null);
            var property = type.GetProperty(name, flags);
            if (property != null && type.IsAssignableFrom(property.PropertyType))
                return property.GetValue(null);
            throw new FormatException($"{name} is not a {type.Name}");
        }

        /// <summary>
        /// A colour string that is neither hex, Default nor a static Color member name throws here,
        /// so functional forms such as rgb(...) or hsl(...) fail in this stub, unlike the
        /// Xamarin.Forms colour converter, which reads them.
        /// </summary>
        public static Color ParseColor(string text)
        {
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                var color = Color.FromHex(text);
                if (!color.IsDefault)
                    return color;
                throw new FormatException($"{text} is not a color");
            }
            if (string.Equals(text, "Default", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "Color.Default", StringComparison.OrdinalIgnoreCase))
                return Color.Default;
            return (Color)StaticMember(typeof(Color), text);
        }

        public static GridLength ParseGridLength(string text)
        {
            text = text.Trim();
            if (string.Equals(text, "auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (text == "*")
                return GridLength.Star;
            if (text.EndsWith("*", StringComparison.Ordinal))
                return new GridLength(double.Parse(text.Substring(0, text.Length - 1), NumberStyles.Float, Inv), GridUnitType.Star);
            return new GridLength(double.Parse(text, NumberStyles.Float, Inv));
        }
    }
}
