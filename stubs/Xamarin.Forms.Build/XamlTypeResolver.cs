// Stand-in for the Xamarin.Forms package's XAML build task (XamlG): maps a XAML element name (xmlns URI +
// local name + x:TypeArguments) to a fully qualified C# type name by looking the type up in the
// compilation, as XamlG does with its referenced assemblies. A type that cannot be found is still named,
// by its best-guess full name, so that the C# compiler reports it as a missing type.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;

namespace Xamarin.Forms.Build
{
    internal sealed class ResolvedType
    {
        public string CSharpName;          // global::NS.Name<global::NS2.T>
        public INamedTypeSymbol Symbol;    // null when not found in the compilation
        public bool AllFound;              // the type and every type argument were found
    }

    internal sealed class XamlTypeResolver
    {
        static readonly string[] FormsNamespaces = { "Xamarin.Forms", "Xamarin.Forms.Shapes" };
        static readonly string[] XNamespaces = { "System", "Xamarin.Forms.Xaml" };
        static readonly string[] ToolkitNamespaces =
        {
            "Xamarin.CommunityToolkit.UI.Views",
            "Xamarin.CommunityToolkit.Converters",
            "Xamarin.CommunityToolkit.Effects",
            "Xamarin.CommunityToolkit.Behaviors",
            "Xamarin.CommunityToolkit.Extensions",
            "Xamarin.CommunityToolkit.UI.Converters",
            "Xamarin.CommunityToolkit.UI.Effects",
            "Xamarin.CommunityToolkit.UI.Behaviors",
        };

        static readonly SymbolDisplayFormat QualifiedNoGenerics = new SymbolDisplayFormat(
            globalNamespaceStyle: SymbolDisplayGlobalNamespaceStyle.Included,
            typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
            genericsOptions: SymbolDisplayGenericsOptions.None,
            miscellaneousOptions: SymbolDisplayMiscellaneousOptions.EscapeKeywordIdentifiers);

        readonly Compilation _compilation;
        readonly Dictionary<string, List<string>> _xmlnsDefinitions;
        readonly Dictionary<string, INamedTypeSymbol> _cache = new Dictionary<string, INamedTypeSymbol>(StringComparer.Ordinal);

        public XamlTypeResolver(Compilation compilation)
        {
            _compilation = compilation;
            _xmlnsDefinitions = ReadXmlnsDefinitions(compilation);
        }

        /// <summary>[assembly: XmlnsDefinition(uri, clrNamespace)] of the compilation and its references.</summary>
        static Dictionary<string, List<string>> ReadXmlnsDefinitions(Compilation compilation)
        {
            var map = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            var assemblies = new List<IAssemblySymbol> { compilation.Assembly };
            assemblies.AddRange(compilation.SourceModule.ReferencedAssemblySymbols);
            foreach (var asm in assemblies)
            {
                foreach (var attr in asm.GetAttributes())
                {
                    if (attr.AttributeClass?.Name != "XmlnsDefinitionAttribute" || attr.ConstructorArguments.Length < 2)
                        continue;
                    var uri = attr.ConstructorArguments[0].Value as string;
                    var ns = attr.ConstructorArguments[1].Value as string;
                    if (string.IsNullOrEmpty(uri) || string.IsNullOrEmpty(ns))
                        continue;
                    List<string> list;
                    if (!map.TryGetValue(uri, out list))
                        map[uri] = list = new List<string>();
                    if (!list.Contains(ns))
                        list.Add(ns);
                }
            }
            return map;
        }

        /// <summary>The CLR namespaces to search for a xmlns URI, and the one to name when nothing is found.</summary>
        public List<string> CandidateNamespaces(string uri, out string guessNamespace)
        {
            var result = new List<string>();
            guessNamespace = null;
            if (uri == null)
                return result;

            if (uri == XamlNamespaces.Forms)
            {
                result.AddRange(FormsNamespaces);
                guessNamespace = "Xamarin.Forms";
            }
            else if (XamlNamespaces.IsX(uri))
            {
                result.AddRange(XNamespaces);
                guessNamespace = "System";
            }
            else if (uri == XamlNamespaces.Toolkit)
            {
                result.AddRange(ToolkitNamespaces);
                guessNamespace = ToolkitNamespaces[0];
            }
            else
            {
                var clr = ClrNamespaceOf(uri);
                if (clr != null)
                {
                    result.Add(clr);
                    guessNamespace = clr;
                }
            }

            List<string> defined;
            if (_xmlnsDefinitions.TryGetValue(uri, out defined))
            {
                foreach (var ns in defined)
                    if (!result.Contains(ns))
                        result.Add(ns);
                if (guessNamespace == null && defined.Count > 0)
                    guessNamespace = defined[0];
            }
            return result;
        }

        /// <summary>"clr-namespace:NS;assembly=A" or "using:NS" -> NS; anything else -> null.</summary>
        internal static string ClrNamespaceOf(string uri)
        {
            string rest = null;
            if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal))
                rest = uri.Substring("clr-namespace:".Length);
            else if (uri.StartsWith("using:", StringComparison.Ordinal))
                rest = uri.Substring("using:".Length);
            if (rest == null)
                return null;
            int semi = rest.IndexOf(';');
            if (semi >= 0)
                rest = rest.Substring(0, semi);
            return rest.Trim();
        }

        /// <summary>Resolves a XAML type to its C# name; <paramref name="problems"/> gets the parts that could not be mapped at all.</summary>
        public ResolvedType Resolve(XamlTypeName type, List<string> problems)
        {
            var args = new List<ResolvedType>();
            foreach (var a in type.TypeArguments)
                args.Add(Resolve(a, problems));

            string guessNs;
            var candidates = CandidateNamespaces(type.NamespaceUri, out guessNs);
            if (type.NamespaceUri == null)
                problems?.Add("the xmlns prefix '" + type.Prefix + "' of '" + type + "' is not declared");
            else if (guessNs == null)
                problems?.Add("the xmlns '" + type.NamespaceUri + "' of '" + type + "' maps to no CLR namespace");

            var arity = type.TypeArguments.Count;
            INamedTypeSymbol found = null;
            foreach (var ns in candidates)
            {
                found = Find(ns, type.Name, arity) ?? Find(ns, type.Name + "Extension", arity);
                if (found != null)
                    break;
            }

            var sb = new StringBuilder();
            if (found != null)
                sb.Append(found.ToDisplayString(QualifiedNoGenerics));
            else
            {
                sb.Append("global::");
                if (!string.IsNullOrEmpty(guessNs))
                    sb.Append(guessNs).Append('.');
                sb.Append(type.Name);
            }
            if (arity > 0)
            {
                sb.Append('<');
                for (int i = 0; i < args.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append(args[i].CSharpName);
                }
                sb.Append('>');
            }

            return new ResolvedType
            {
                CSharpName = sb.ToString(),
                Symbol = found,
                AllFound = found != null && args.All(a => a.AllFound),
            };
        }

        INamedTypeSymbol Find(string ns, string name, int arity)
        {
            var metadataName = (string.IsNullOrEmpty(ns) ? "" : ns + ".") + name + (arity > 0 ? "`" + arity : "");
            INamedTypeSymbol symbol;
            if (_cache.TryGetValue(metadataName, out symbol))
                return symbol;

            symbol = _compilation.GetTypeByMetadataName(metadataName);
            if (symbol == null)
            {
                // GetTypeByMetadataName gives null when several assemblies define the name: take the
                // compilation's own type first, then the first reference that has it.
                symbol = _compilation.Assembly.GetTypeByMetadataName(metadataName);
                if (symbol == null)
                {
                    foreach (var asm in _compilation.SourceModule.ReferencedAssemblySymbols)
                    {
                        symbol = asm.GetTypeByMetadataName(metadataName);
                        if (symbol != null)
                            break;
                    }
                }
            }
            _cache[metadataName] = symbol;
            return symbol;
        }

        /// <summary>True for DataTemplate, ControlTemplate and their subclasses (Xamarin.Forms.ElementTemplate).</summary>
        public static bool IsElementTemplate(INamedTypeSymbol symbol)
        {
            for (var t = symbol; t != null; t = t.BaseType)
            {
                if (t.Name == "ElementTemplate" && t.ContainingNamespace?.ToDisplayString() == "Xamarin.Forms")
                    return true;
            }
            return false;
        }
    }
}
