/*
 * Gives shared code one lazily created IPhotoCompressionService, fetched from the Xamarin.Forms
 * DependencyService as a global instance the first time Current is read. If no implementation is
 * registered, Current throws NotImplementedException instead of handing back null.
 */
using System;
using Zensano.Tenant.Contracts;
using Xamarin.Forms;

namespace Zensano.Tenant.Contracts
{
	public class PhotoCompressor
	{
        public static IPhotoCompressionService Current
        {
            get
            {
                var ret = Implementation.Value;
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        /// <summary>
        /// PublicationOnly lets threads that race on the first read each run the factory, but only
        /// one result is kept for everyone. A null result is stored like any other value, so every
        /// later read of Current throws again.
        /// </summary>
        static Lazy<IPhotoCompressionService> Implementation = new Lazy<IPhotoCompressionService>(() => CreatePhotoCompressionService(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        private static IPhotoCompressionService CreatePhotoCompressionService()
        {
            return DependencyService.Get<IPhotoCompressionService>(DependencyFetchTarget.GlobalInstance);
        }

        /// <summary>
        /// Builds the exception that Current throws when DependencyService returned no
        /// implementation.
        /// </summary>
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
