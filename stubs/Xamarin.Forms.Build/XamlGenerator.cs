// Stand-in for the Xamarin.Forms package's XAML build task (XamlG), which no registry here serves: an
// incremental source generator that reads every AdditionalFiles item ending in .xaml whose root has an
// x:Class, and emits the other half of that partial class: the base class (the root element's type),
// one field per x:Name outside templates, and InitializeComponent(), which calls
// Extensions.LoadFromXaml(this, typeof(X)) and then FindByName for each field. A member that a
// hand-written piece of the class already declares (its base class, InitializeComponent(), a field or
// other member with an x:Name's name) is not emitted again.

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Build
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string GeneratedCodeAttribute =
            "[global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build.Tasks.XamlG\", \"0.0.0.0\")]";

        sealed class XamlInput
        {
            public string Path;
            public SourceText Text;
        }

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var xamlFiles = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((t, ct) => new XamlInput { Path = t.Path, Text = t.GetText(ct) })
                .Collect();

            var projectDir = context.AnalyzerConfigOptionsProvider.Select((p, ct) =>
            {
                string dir;
                p.GlobalOptions.TryGetValue("build_property.projectdir", out dir);
                return dir;
            });

            var all = xamlFiles.Combine(projectDir).Combine(context.CompilationProvider);
            context.RegisterSourceOutput(all, (spc, input) =>
                Execute(spc, input.Left.Left, input.Left.Right, input.Right));
        }

        static void Execute(SourceProductionContext spc, ImmutableArray<XamlInput> inputs, string projectDir, Compilation compilation)
        {
            var docs = new List<(XamlInput input, XamlDocument doc)>();
            foreach (var input in inputs.OrderBy(i => i.Path, StringComparer.Ordinal))
            {
                spc.CancellationToken.ThrowIfCancellationRequested();
                XamlDocument doc;
                if (input.Text == null)
                {
                    doc = new XamlDocument { Path = input.Path, ParseError = "the file could not be read" };
                }
                else
                {
                    try
                    {
                        doc = XamlDocument.Parse(input.Path, input.Text.ToString());
                    }
                    catch (Exception ex)
                    {
                        doc = new XamlDocument { Path = input.Path, ParseError = ex.GetType().Name + ": " + ex.Message };
                    }
                }

                if (doc.ParseError != null)
                {
                    spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.MalformedXaml,
                        LocationOf(input.Path, input.Text, doc.ErrorLine, doc.ErrorColumn),
                        input.Path, doc.ParseError));
                    continue;
                }
                if (string.IsNullOrEmpty(doc.ClassName))
                    continue; // a XAML file without x:Class (e.g. a ResourceDictionary loaded by Source=) has no code-behind
                docs.Add((input, doc));
            }

            // The same x:Class from two files would declare every member twice: say which files clash.
            foreach (var group in docs.GroupBy(d => d.doc.ClassName, StringComparer.Ordinal).Where(g => g.Count() > 1))
            {
                foreach (var d in group)
                {
                    var others = string.Join(", ", group.Where(o => o.input != d.input).Select(o => o.input.Path));
                    spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.DuplicateClass,
                        LocationOf(d.input.Path, d.input.Text, d.doc.Root.Line, d.doc.Root.Column),
                        d.doc.ClassName, others));
                }
            }

            var resolver = new XamlTypeResolver(compilation);
            var usedHintNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var (input, doc) in docs)
            {
                spc.CancellationToken.ThrowIfCancellationRequested();
                string source;
                try
                {
                    source = Generate(spc, input, doc, compilation, resolver, projectDir);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.MalformedXaml,
                        LocationOf(input.Path, input.Text, 0, 0), input.Path,
                        "the generator failed on it (" + ex.GetType().Name + ": " + ex.Message + ")"));
                    continue;
                }
                if (source != null)
                    spc.AddSource(HintName(input.Path, projectDir, usedHintNames), SourceText.From(source, new UTF8Encoding(false)));
            }
        }

        sealed class NamedField
        {
            public XamlElement Element;
            public ResolvedType Type;
        }

        static string Generate(SourceProductionContext spc, XamlInput input, XamlDocument doc, Compilation compilation,
            XamlTypeResolver resolver, string projectDir)
        {
            var path = input.Path;
            var text = input.Text;

            // x:Class -> namespace + class name.
            var className = doc.ClassName;
            var parts = className.Split('.');
            if (parts.Any(p => !SyntaxFacts.IsValidIdentifier(p)))
            {
                spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.InvalidName,
                    LocationOf(path, text, doc.Root.Line, doc.Root.Column),
                    "x:Class '" + className + "' is not a C# type name; no code is generated for " + path));
                return null;
            }
            var ns = parts.Length > 1 ? string.Join(".", parts.Take(parts.Length - 1)) : null;
            var name = parts[parts.Length - 1];

            // The hand-written pieces of the class, as the compilation (without generated sources) sees them.
            var handWritten = compilation.Assembly.GetTypeByMetadataName(className);

            var problems = new List<string>();
            void ReportProblems(XamlElement at)
            {
                foreach (var p in problems.Distinct())
                    spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.UnmappedType,
                        LocationOf(path, text, at.Line, at.Column), p + " (" + path + ")"));
                problems.Clear();
            }

            foreach (var p in doc.Problems)
                spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.UnmappedType,
                    LocationOf(path, text, p.Line, p.Column), p.Message + " (" + path + ")"));

            // Base class: the root element's type, unless a hand-written piece names one.
            string baseType = null;
            if (!DeclaresBaseClass(handWritten, compilation))
            {
                baseType = resolver.Resolve(doc.Root.Type, problems).CSharpName;
                ReportProblems(doc.Root);
            }

            // Fields: every x:Name outside DataTemplate / ControlTemplate / Style / VisualStateGroups content.
            var named = new List<NamedField>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            CollectNames(doc.Root, false, resolver, problems, named, spc, path, text, seen, ReportProblems);

            bool writeInitializeComponent = handWritten == null || !handWritten.GetMembers("InitializeComponent")
                .OfType<IMethodSymbol>().Any(m => !m.IsImplicitlyDeclared && m.Parameters.Length == 0 && m.Arity == 0);

            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated/>");
            sb.AppendLine("// Generated by the Xamarin.Forms.Build stand-in for the XAML build task (XamlG)");
            sb.AppendLine("// from " + RelativePath(path, projectDir));
            sb.AppendLine("#nullable disable");
            sb.AppendLine();

            string indent = "";
            if (ns != null)
            {
                sb.AppendLine("namespace " + string.Join(".", ns.Split('.').Select(Escape)));
                sb.AppendLine("{");
                indent = "    ";
            }

            var lineFile = path.Replace("\\", "\\\\").Replace("\"", "\\\"");
            if (doc.Root.Line > 0)
                sb.AppendLine("#line " + doc.Root.Line + " \"" + lineFile + "\"");
            sb.Append(indent).Append("partial class ").Append(Escape(name));
            if (baseType != null)
                sb.Append(" : ").Append(baseType);
            sb.AppendLine();
            if (doc.Root.Line > 0)
                sb.AppendLine("#line default");
            sb.Append(indent).AppendLine("{");

            var body = indent + "    ";
            var assignments = new List<string>();
            foreach (var f in named)
            {
                var fieldName = f.Element.XName;
                var escaped = Escape(fieldName);
                var existing = handWritten?.GetMembers(fieldName).Where(m => !m.IsImplicitlyDeclared).ToList()
                               ?? new List<ISymbol>();
                if (existing.Count == 0)
                {
                    var modifier = FieldModifier(f.Element, spc, path, text);
                    sb.Append(body).AppendLine(GeneratedCodeAttribute);
                    if (f.Element.Line > 0)
                        sb.AppendLine("#line " + f.Element.Line + " \"" + lineFile + "\"");
                    sb.Append(body).Append(modifier).Append(' ').Append(f.Type.CSharpName).Append(' ').Append(escaped).AppendLine(";");
                    if (f.Element.Line > 0)
                        sb.AppendLine("#line default");
                    assignments.Add(escaped + " = global::Xamarin.Forms.NameScopeExtensions.FindByName<" + f.Type.CSharpName +
                                    ">(this, \"" + fieldName + "\");");
                    continue;
                }

                // A hand-written member has this name: no field; assign it when it is a settable field or property.
                var member = existing[0];
                ITypeSymbol memberType = null;
                if (member is IFieldSymbol fs && !fs.IsReadOnly && !fs.IsConst)
                    memberType = fs.Type;
                else if (member is IPropertySymbol ps && ps.SetMethod != null && !ps.IsIndexer)
                    memberType = ps.Type;

                if (memberType != null)
                {
                    // A hand-written type that does not bind yet is already reported there: name the XAML's type instead.
                    var typeName = ContainsErrorType(memberType)
                        ? f.Type.CSharpName
                        : memberType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                    assignments.Add(escaped + " = global::Xamarin.Forms.NameScopeExtensions.FindByName<" + typeName +
                                    ">(this, \"" + fieldName + "\"); // declared by hand");
                }
                else
                {
                    assignments.Add("// x:Name \"" + fieldName + "\": declared by hand as a " + KindOf(member) + ", not assigned");
                    if (writeInitializeComponent)
                        spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.Unassignable,
                            LocationOf(path, text, f.Element.Line, f.Element.Column), fieldName, className, KindOf(member)));
                }
            }

            if (writeInitializeComponent)
            {
                if (named.Count > 0)
                    sb.AppendLine();
                sb.Append(body).AppendLine(GeneratedCodeAttribute);
                sb.Append(body).AppendLine("private void InitializeComponent()");
                sb.Append(body).AppendLine("{");
                sb.Append(body).Append("    global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(")
                  .Append(Escape(name)).AppendLine("));");
                foreach (var a in assignments)
                    sb.Append(body).Append("    ").AppendLine(a);
                sb.Append(body).AppendLine("}");
            }

            sb.Append(indent).AppendLine("}");
            if (ns != null)
                sb.AppendLine("}");
            return sb.ToString();
        }

        static void CollectNames(XamlElement e, bool inTemplate, XamlTypeResolver resolver, List<string> problems,
            List<NamedField> named, SourceProductionContext spc, string path, SourceText text, HashSet<string> seen,
            Action<XamlElement> reportProblems)
        {
            bool childrenInTemplate = inTemplate;
            if (e.IsPropertyElement)
            {
                if (e.PropertyNamespaceUri == XamlNamespaces.Forms && e.PropertyLocalName == "VisualStateManager.VisualStateGroups")
                    childrenInTemplate = true;
            }
            else
            {
                ResolvedType type = null;
                if (!inTemplate && e.XName != null)
                {
                    type = resolver.Resolve(e.Type, problems);
                    reportProblems(e);
                    var fieldName = e.XName;
                    if (!SyntaxFacts.IsValidIdentifier(fieldName))
                    {
                        spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.InvalidName,
                            LocationOf(path, text, e.Line, e.Column),
                            "x:Name '" + fieldName + "' is not a C# identifier; no field is generated for it (" + path + ")"));
                    }
                    else if (!seen.Add(fieldName))
                    {
                        spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.DuplicateName,
                            LocationOf(path, text, e.Line, e.Column), fieldName, path));
                    }
                    else
                    {
                        named.Add(new NamedField { Element = e, Type = type });
                    }
                }

                if (e.Type.NamespaceUri == XamlNamespaces.Forms &&
                    (e.Type.Name == "DataTemplate" || e.Type.Name == "ControlTemplate" || e.Type.Name == "Style"))
                    childrenInTemplate = true;
                else if (!childrenInTemplate && e.Children.Count > 0)
                {
                    // A project's own DataTemplate subclass has its own name scope too.
                    type = type ?? resolver.Resolve(e.Type, null);
                    if (type.Symbol != null && XamlTypeResolver.IsElementTemplate(type.Symbol))
                        childrenInTemplate = true;
                }
            }

            foreach (var child in e.Children)
                CollectNames(child, childrenInTemplate, resolver, problems, named, spc, path, text, seen, reportProblems);
        }

        static bool ContainsErrorType(ITypeSymbol type)
        {
            if (type == null || type.TypeKind == TypeKind.Error)
                return true;
            if (type is IArrayTypeSymbol array)
                return ContainsErrorType(array.ElementType);
            if (type is INamedTypeSymbol named)
                return named.TypeArguments.Any(ContainsErrorType);
            return false;
        }

        static bool DeclaresBaseClass(INamedTypeSymbol cls, Compilation compilation)
        {
            if (cls == null || cls.BaseType == null)
                return false;
            if (cls.BaseType.SpecialType != SpecialType.System_Object)
                return true;
            // ": object" written out, or a first base type that does not bind (then Roslyn reports object).
            foreach (var r in cls.DeclaringSyntaxReferences)
            {
                var td = r.GetSyntax() as TypeDeclarationSyntax;
                if (td?.BaseList == null || td.BaseList.Types.Count == 0)
                    continue;
                var model = compilation.GetSemanticModel(td.SyntaxTree);
                var first = model.GetTypeInfo(td.BaseList.Types[0].Type).Type;
                if (first == null || first.SpecialType == SpecialType.System_Object || first.TypeKind == TypeKind.Class ||
                    first.TypeKind == TypeKind.Error)
                    return true;
            }
            return false;
        }

        static string FieldModifier(XamlElement e, SourceProductionContext spc, string path, SourceText text)
        {
            if (e.FieldModifier == null)
                return "private";
            switch (e.FieldModifier.Trim().ToLowerInvariant())
            {
                case "private": return "private";
                case "public": return "public";
                case "protected": return "protected";
                case "internal":
                case "notpublic":
                case "assembly": return "internal";
                case "protected internal": return "protected internal";
                case "private protected": return "private protected";
                default:
                    spc.ReportDiagnostic(Diagnostic.Create(XamlDiagnostics.BadFieldModifier,
                        LocationOf(path, text, e.Line, e.Column), e.FieldModifier, e.XName));
                    return "private";
            }
        }

        static string KindOf(ISymbol s)
        {
            switch (s)
            {
                case IMethodSymbol _: return "method";
                case IPropertySymbol _: return "read-only property";
                case IFieldSymbol f: return f.IsConst ? "constant" : "read-only field";
                case IEventSymbol _: return "event";
                case ITypeSymbol _: return "nested type";
                default: return s.Kind.ToString().ToLowerInvariant();
            }
        }

        static string Escape(string identifier)
        {
            return SyntaxFacts.GetKeywordKind(identifier) != SyntaxKind.None ? "@" + identifier : identifier;
        }

        static string RelativePath(string path, string projectDir)
        {
            var p = path.Replace('\\', '/');
            if (!string.IsNullOrEmpty(projectDir))
            {
                var d = projectDir.Replace('\\', '/');
                if (!d.EndsWith("/", StringComparison.Ordinal))
                    d += "/";
                if (p.StartsWith(d, StringComparison.OrdinalIgnoreCase))
                    return p.Substring(d.Length);
            }
            return p.TrimStart('/');
        }

        /// <summary>A hint name from the XAML path relative to the project, unique within this run.</summary>
        static string HintName(string path, string projectDir, HashSet<string> used)
        {
            var rel = RelativePath(path, projectDir);
            var sb = new StringBuilder(rel.Length);
            foreach (var c in rel)
                sb.Append(char.IsLetterOrDigit(c) && c < 128 || c == '.' || c == '_' || c == '-' ? c : '_');
            var baseName = sb.ToString().Trim('.');
            if (baseName.Length > 150)
                baseName = baseName.Substring(baseName.Length - 130) + "_" + Fnv1a(rel).ToString("x8");
            var hint = baseName + ".g.cs";
            for (int i = 2; !used.Add(hint); i++)
                hint = baseName + "_" + i + ".g.cs";
            return hint;
        }

        static uint Fnv1a(string s)
        {
            uint h = 2166136261;
            foreach (var c in s)
            {
                h ^= c;
                h *= 16777619;
            }
            return h;
        }

        static Location LocationOf(string path, SourceText text, int line, int column)
        {
            if (text == null || line <= 0 || text.Lines.Count == 0)
                return Location.Create(path, default(TextSpan), default(LinePositionSpan));
            var l = Math.Min(line - 1, text.Lines.Count - 1);
            var textLine = text.Lines[l];
            var start = Math.Min(textLine.Start + Math.Max(0, column - 1), textLine.End);
            var pos = new LinePosition(l, start - textLine.Start);
            return Location.Create(path, new TextSpan(start, 0), new LinePositionSpan(pos, pos));
        }
    }
}
