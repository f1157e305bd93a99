// Stand-in for the Xamarin.Forms package's XAML build task (XamlG): the warnings it reports here, in place
// of XamlG's build errors, so that a bad .xaml file never stops the generator for the others.

using Microsoft.CodeAnalysis;

namespace Xamarin.Forms.Build
{
    internal static class XamlDiagnostics
    {
        const string Category = "XamlG";

        public static readonly DiagnosticDescriptor MalformedXaml = new DiagnosticDescriptor(
            "XFXAML001", "Malformed XAML",
            "{0} cannot be read as XAML: {1}; no code is generated for it",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public static readonly DiagnosticDescriptor DuplicateClass = new DiagnosticDescriptor(
            "XFXAML002", "Same x:Class in several XAML files",
            "x:Class '{0}' is also declared by {1}; leave all but one of these files out of AdditionalFiles",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public static readonly DiagnosticDescriptor InvalidName = new DiagnosticDescriptor(
            "XFXAML003", "Unusable x:Name or x:Class",
            "{0}",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public static readonly DiagnosticDescriptor UnmappedType = new DiagnosticDescriptor(
            "XFXAML004", "XAML type cannot be mapped",
            "{0}",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public static readonly DiagnosticDescriptor DuplicateName = new DiagnosticDescriptor(
            "XFXAML005", "Duplicate x:Name",
            "x:Name '{0}' appears more than once in {1}; the field is generated once",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public static readonly DiagnosticDescriptor BadFieldModifier = new DiagnosticDescriptor(
            "XFXAML006", "Unknown x:FieldModifier",
            "x:FieldModifier '{0}' of x:Name '{1}' is not known; 'private' is used",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);

        public static readonly DiagnosticDescriptor Unassignable = new DiagnosticDescriptor(
            "XFXAML007", "x:Name clashes with a hand-written member",
            "x:Name '{0}' is declared by hand in '{1}' as a {2} that cannot be assigned; InitializeComponent leaves it alone",
            Category, DiagnosticSeverity.Warning, isEnabledByDefault: true);
    }
}
