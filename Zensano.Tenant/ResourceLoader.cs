/*
 * Lazily created singleton that resolves localized strings through a ResourceManager and the
 * current culture. It caches one StringResource object per key. When the culture changes, it
 * rewrites the Value of every cached object in place, so anything bound to those objects updates.
 * Afterwards it raises OnCultureInfoChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

using Autofac;

namespace Zensano.Tenant
{
    public class ResourceLoader
    {
        public event Action<CultureInfo> OnCultureInfoChanged;

        private ResourceLoader(CultureManager cultureManager)
        {
            this.manager = cultureManager.ResourceManager;
            this.cultureInfo = cultureManager.InitialCulture;
        }

        private static ResourceLoader _instance;

        /// <summary>
        /// On first access the instance is built from a CultureManager resolved from the DI
        /// container. The check is not locked, so two threads arriving at the same moment could
        /// each build one.
        /// </summary>
        public static ResourceLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourceLoader(DIContainer.Instance.Resolve<CultureManager>());
                }
                return _instance;
            }
        }

        /// <summary>
        ///     Use it from code behind.
        ///     Usage:  string myString = ResourceLoader.Instance["KEY_NAME"].Value
        /// </summary>
        /// <param name="key">The string key in a resource file</param>
        /// <returns>string</returns>
        public StringResource this[string key] => this.GetString(key);

        private readonly ResourceManager manager;
        private readonly ConcurrentDictionary<string, StringResource> dict = new ConcurrentDictionary<string, StringResource>();

        private CultureInfo cultureInfo;

        public StringResource GetString(string resourceName)
        {
            // Null or blank keys and blank lookups return null and are never cached. A key
            // therefore stays uncached until its value resolves.
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                return null;
            }

            if (this.dict.ContainsKey(resourceName))
            {
                return this.dict[resourceName];
            }

            string value = this.manager.GetString(resourceName, this.cultureInfo);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var resource = new StringResource(resourceName, value);
            // GetOrAdd keeps whichever object reached the cache first, so every caller shares one
            // instance per key.
            return this.dict.GetOrAdd(resourceName, resource);
        }

        public CultureInfo GetCultureInfo() => this.cultureInfo;

        public void SetCultureInfo(CultureInfo cultureInfo)
        {
            this.cultureInfo = cultureInfo;
            foreach (var key in this.dict.Keys)
            {
                // Updating the cached objects in place keeps existing bindings pointed at the same
                // objects. Setting Value raises PropertyChanged on each of them.
                this.dict[key].Value = this.manager.GetString(key, cultureInfo);
            }
            OnCultureInfoChanged?.Invoke(cultureInfo);
        }
    }
}
