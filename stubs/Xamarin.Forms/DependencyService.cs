// Stand-in for Xamarin.Forms.DependencyService (package Xamarin.Forms): finds the classes named by
// [assembly: Dependency(typeof(X))] in the loaded assemblies, plus those registered in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// Maps a requested type to the first assignable class, putting code registrations ahead of
    /// assembly Dependency attributes, which are scanned on each Get; GlobalInstance keeps one
    /// instance per requested type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) => Implementor = implementor;

        public Type Implementor { get; }
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance,
        NewInstance
    }

    public static class DependencyService
    {
        static readonly object Lock = new object();
        static readonly List<Type> Implementors = new List<Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Lock)
            {
                ScanLoadedAssemblies();

                if (fetchTarget == DependencyFetchTarget.GlobalInstance && Instances.TryGetValue(typeof(T), out var instance))
                    return (T)instance;

                var implementor = Implementors.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (implementor == null)
                    return null;

                var created = (T)Activator.CreateInstance(implementor);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance)
                    Instances[typeof(T)] = created;
                return created;
            }
        }

        /// <summary>
        /// Here Resolve goes straight to Get; Xamarin.Forms first asks a resolver set through
        /// DependencyResolver.
        /// </summary>
        public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class =>
            Get<T>(fallbackFetchTarget);

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Lock)
                Implementors.Insert(0, typeof(TImpl));
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Lock)
                Instances[typeof(T)] = instance;
        }

        static void ScanLoadedAssemblies()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!Scanned.Add(assembly) || assembly.IsDynamic)
                    continue;

                foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>())
                    Implementors.Add(attribute.Implementor);
            }
        }
    }
}
