// Stand-in for the runtime and Java parts of Mono.Android (Android.Runtime, Java.Lang, Java.IO, Java.Net).
// There is no Java VM here: a Java.Lang.Object is a plain .NET object, handles are always IntPtr.Zero,
// and Java.IO.File / Java.Net.URI / URL are thin wrappers over paths and System.Uri.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>The generated Resource class calls this to fix up library resource ids; there are no libraries here.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Assembly)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object()
        {
        }

        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname) => path = pathname ?? throw new ArgumentNullException(nameof(pathname));

        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Path => path;
        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);

        public Java.Net.URI ToURI() => new Java.Net.URI(new Uri(AbsolutePath).AbsoluteUri);
    }
}

namespace Java.Net
{
    public class URI : Java.Lang.Object
    {
        readonly string value;

        /// <summary>
        /// The string is kept as given, unchecked; Java's URI constructor parses it and throws
        /// URISyntaxException when it is malformed.
        /// </summary>
        public URI(string str) => value = str;

        public URL ToURL() => new URL(value);

        public override string ToString() => value;
    }

    public class URL : Java.Lang.Object
    {
        readonly string value;

        /// <summary>
        /// Also kept unchecked, where Java's URL throws MalformedURLException for a spec with no
        /// known protocol.
        /// </summary>
        public URL(string spec) => value = spec;

        public override string ToString() => value;
    }
}
