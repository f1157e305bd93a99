/*
 * Holds FreshService settings in static fields: a fixed Authorization header value, plus a group
 * id and a tickets URL copied from application settings.
 */
namespace Zensano.Tenant.Domain.Constants
{
    public static class FreshServiceConstants
    {
        public static string AuthorizationKey = "Basic <FRESHSERVICE_API_KEY>";
        /// <summary>
        /// Copied once, when the class is first used, so later changes to ApplicationSettings do
        /// not reach this field.
        /// </summary>
        public static string ResidentWorkerGroupId = Zensano.Data.ApplicationSettings.FreshserviceGroupId;
        public static string TicketsUri = Zensano.Data.ApplicationSettings.FreshserviceTicketsUrl;
    }
}
