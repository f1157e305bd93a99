/*
 * Reads tenant-app service vendors, ads and ad file entries through IHttpService. List calls
 * return the Item member of their response wrapper.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public class MyServices : IMyServices
    {
        private readonly IHttpService _httpService;
        readonly string _servicesRoute = "tenant-app/service/";
        readonly string _tenantAdsRoute = "tenant-app/ads/";

        public MyServices(IHttpService httpService)
        {
            _httpService = httpService;
        }

        public async System.Threading.Tasks.Task<List<TenantAppServiceVendor>> GetServicesAsync(System.Guid propertyId)
        {
            var route = _servicesRoute ?? "";

            // Sends a plain GET to "tenant-app/service/" expecting 200 and returns the vendor list
            // from the wrapper's Item.
            var response = await _httpService.GetAsync<TenantAppServiceVendorRest>(route,
                HttpStatusCode.OK);

            return response.Data.Item;
        }

        public async Task<UserInfoDto> DisableServicesDisclaimerAsync()
        {
            // Sends a GET to "tenant-app/service/disable-disclaimer" and returns the user info
            // from the reply.
            var route = $"{_servicesRoute}disable-disclaimer";

            var response = await _httpService.GetAsync<UserInfoDto>(route,
                HttpStatusCode.OK);

            return response.Data;
        }


        public async System.Threading.Tasks.Task<List<TenantAppAd>> GetTenantAppAdsAsync(System.Guid propertyId)
        {
            var route = _tenantAdsRoute ?? "";
            route += "grid";

            var listToPost = new List<System.Guid>();
            listToPost.Add(propertyId);

            // Posts to "tenant-app/ads/grid" a body holding a one-item PropertyIds list and
            // IsTenantApp set to true.
            var response = await _httpService.PostAsync<TenantAppAdRest>(route, new
            {
                PropertyIds = listToPost,
                IsTenantApp = true
            });

            return response.Data.Item;
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> GetFileEntryAsync(System.Guid fileEntryId)
        {
            // The file id goes in the path under "tenant-app/ads/file/". The reply is read as an
            // HttpResponseMessage, and its Data is returned.
            var route = $"{_tenantAdsRoute}file/{fileEntryId}";
            var response = await _httpService.GetAsync<HttpResponseMessage>(route,
                HttpStatusCode.OK);

            return response.Data;
        }
    }
}
