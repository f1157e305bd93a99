// Stand-in for part of the Xamarin.Forms package (Xamarin.Forms.Xaml): the attributes the app puts on its XAML
// classes, the markup-extension interfaces its own extensions implement, and XamlParseException.
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1 << 0,
        Compile = 1 << 1
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") => FilePath = filePath;

        public string FilePath { get; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }

        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException) =>
            XmlInfo = xmlInfo;

        public IXmlLineInfo XmlInfo { get; }
    }

    /// <summary>Prints what the loader skipped, once per kind, to stderr when STANDIN_XAML_LOG=1.</summary>
    internal static class XamlLog
    {
        static readonly bool Enabled = Environment.GetEnvironmentVariable("STANDIN_XAML_LOG") == "1";
        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> Seen = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();

        public static void Once(string key, string message)
        {
            if (Enabled && Seen.TryAdd(key, true))
                Console.Error.WriteLine(message);
        }
    }
}
