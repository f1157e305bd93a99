// Stand-in for the Xamarin.Forms package's XAML build task (XamlG): reads one .xaml file into the small
// element tree the generator needs here (element types by xmlns, x:Class, x:Name, x:FieldModifier,
// x:TypeArguments, property elements and line numbers). It does not interpret attributes or markup
// extensions; building the real element tree at run time is LoadFromXaml's work in the Forms stand-in.

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Build
{
    internal static class XamlNamespaces
    {
        public const string Forms = "http://xamarin.com/schemas/2014/forms";
        public const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        public const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        public const string Toolkit = "http://xamarin.com/schemas/2020/toolkit";

        public static bool IsX(string uri) => uri == X2009 || uri == X2006;
    }

    /// <summary>A XAML type name: xmlns URI + local name, with x:TypeArguments when generic.</summary>
    internal sealed class XamlTypeName
    {
        public string NamespaceUri;   // null when the prefix is not declared
        public string Prefix;         // as written, for messages ("" for the default xmlns)
        public string Name;
        public readonly List<XamlTypeName> TypeArguments = new List<XamlTypeName>();

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(Prefix)) sb.Append(Prefix).Append(':');
            sb.Append(Name);
            if (TypeArguments.Count > 0)
            {
                sb.Append('(');
                for (int i = 0; i < TypeArguments.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append(TypeArguments[i]);
                }
                sb.Append(')');
            }
            return sb.ToString();
        }
    }

    internal sealed class XamlElement
    {
        public XamlTypeName Type;          // for an object element
        public bool IsPropertyElement;     // <Grid.RowDefinitions> and the like
        public string PropertyNamespaceUri;
        public string PropertyLocalName;   // "Grid.RowDefinitions"
        public string XName;               // x:Name value, null if none
        public string FieldModifier;       // x:FieldModifier value, null if none
        public int Line;
        public int Column;
        public readonly List<XamlElement> Children = new List<XamlElement>();
    }

    internal sealed class XamlProblem
    {
        public string Message;
        public int Line;
        public int Column;
    }

    internal sealed class XamlDocument
    {
        public string Path;
        public string ClassName;           // x:Class value, null when the root has none
        public XamlElement Root;
        public string ParseError;          // set when the XML could not be read
        public int ErrorLine;
        public int ErrorColumn;
        public readonly List<XamlProblem> Problems = new List<XamlProblem>();

        public static XamlDocument Parse(string path, string text)
        {
            var doc = new XamlDocument { Path = path };
            XDocument xdoc;
            try
            {
                xdoc = XDocument.Parse(text, LoadOptions.SetLineInfo);
            }
            catch (XmlException ex)
            {
                doc.ParseError = ex.Message;
                doc.ErrorLine = ex.LineNumber;
                doc.ErrorColumn = ex.LinePosition;
                return doc;
            }

            if (xdoc.Root == null)
            {
                doc.ParseError = "the document has no root element";
                return doc;
            }

            var cls = XAttr(xdoc.Root, "Class");
            doc.ClassName = cls?.Value.Trim();
            doc.Root = ReadElement(xdoc.Root, doc);
            return doc;
        }

        static XAttribute XAttr(XElement e, string localName)
        {
            return e.Attribute(XName.Get(localName, XamlNamespaces.X2009))
                ?? e.Attribute(XName.Get(localName, XamlNamespaces.X2006));
        }

        static XamlElement ReadElement(XElement e, XamlDocument doc)
        {
            var info = (IXmlLineInfo)e;
            var node = new XamlElement
            {
                Line = info.HasLineInfo() ? info.LineNumber : 0,
                Column = info.HasLineInfo() ? info.LinePosition : 0,
            };

            var local = e.Name.LocalName;
            if (local.IndexOf('.') >= 0)
            {
                node.IsPropertyElement = true;
                node.PropertyNamespaceUri = e.Name.NamespaceName;
                node.PropertyLocalName = local;
            }
            else
            {
                node.Type = new XamlTypeName
                {
                    NamespaceUri = e.Name.NamespaceName,
                    Prefix = e.GetPrefixOfNamespace(e.Name.Namespace) ?? "",
                    Name = local,
                };
                var typeArgs = XAttr(e, "TypeArguments");
                if (typeArgs != null)
                {
                    string error;
                    if (!ParseTypeArguments(typeArgs.Value, e, node.Type.TypeArguments, out error))
                        doc.Problems.Add(new XamlProblem
                        {
                            Message = "x:TypeArguments=\"" + typeArgs.Value + "\": " + error,
                            Line = node.Line,
                            Column = node.Column,
                        });
                }
                node.XName = XAttr(e, "Name")?.Value;
                node.FieldModifier = XAttr(e, "FieldModifier")?.Value;
            }

            foreach (var child in e.Elements())
                node.Children.Add(ReadElement(child, doc));
            return node;
        }

        /// <summary>Parses "p:A, p:B(x:String)" into type names, resolving prefixes at <paramref name="context"/>.</summary>
        internal static bool ParseTypeArguments(string text, XElement context, List<XamlTypeName> into, out string error)
        {
            int pos = 0;
            error = null;
            if (!ParseList(text, ref pos, context, into, ref error))
                return false;
            SkipSpace(text, ref pos);
            if (pos != text.Length)
            {
                error = "unexpected '" + text[pos] + "' at position " + (pos + 1);
                return false;
            }
            return true;
        }

        static bool ParseList(string text, ref int pos, XElement context, List<XamlTypeName> into, ref string error)
        {
            while (true)
            {
                XamlTypeName t;
                if (!ParseOne(text, ref pos, context, out t, ref error))
                    return false;
                into.Add(t);
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                return true;
            }
        }

        static bool ParseOne(string text, ref int pos, XElement context, out XamlTypeName type, ref string error)
        {
            type = null;
            SkipSpace(text, ref pos);
            int start = pos;
            while (pos < text.Length && text[pos] != ',' && text[pos] != '(' && text[pos] != ')' && !char.IsWhiteSpace(text[pos]))
                pos++;
            var token = text.Substring(start, pos - start);
            if (token.Length == 0)
            {
                error = "a type name is missing at position " + (start + 1);
                return false;
            }

            string prefix = "", name = token;
            int colon = token.IndexOf(':');
            if (colon >= 0)
            {
                prefix = token.Substring(0, colon);
                name = token.Substring(colon + 1);
            }

            string uri;
            if (prefix.Length == 0)
                uri = context.GetDefaultNamespace().NamespaceName;
            else
            {
                var ns = context.GetNamespaceOfPrefix(prefix);
                uri = ns?.NamespaceName;
            }

            type = new XamlTypeName { NamespaceUri = uri, Prefix = prefix, Name = name };

            SkipSpace(text, ref pos);
            if (pos < text.Length && text[pos] == '(')
            {
                pos++;
                if (!ParseList(text, ref pos, context, type.TypeArguments, ref error))
                    return false;
                SkipSpace(text, ref pos);
                if (pos >= text.Length || text[pos] != ')')
                {
                    error = "')' expected at position " + (pos + 1);
                    return false;
                }
                pos++;
            }
            return true;
        }

        static void SkipSpace(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }
    }
}
