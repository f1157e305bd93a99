/*
 * Manages the tenant's stored payment card through card endpoints under one payment route:
 * loading, saving and deleting the card, and building the absolute URL of the card-tokenization
 * page. Every request path goes through CompileUrl. Response bodies are unwrapped with
 * GetResponseData from BaseCommunicationService.
 */
using Zensano.Data;
using Zensano.Tenant.Domain.Services;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class PaymentService : BaseCommunicationService, IPaymentService
    {
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;

        private readonly string _routePayment = "mobile/tenant-app/banquest/payment";

        public PaymentService(IHttpService httpService, IUrlQueryStringService urlQueryStringService)
        {
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
        }

        public async Task<CreditCard> LoadPaymentCustomerCard()
        {
            var url = CompileUrl($"card");
            var restResult = await _httpService.GetAsync<CreditCard>(url, HttpStatusCode.OK);

            return GetResponseData<CreditCard>(restResult);
        }

        public async Task<bool> SaveCardInformationAsync(CreditCardDetails cardDetails)
        {
            var url = CompileUrl($"card");
            // The save result is unwrapped and passed with its ResponseType to the HTTP service's
            // error handler before the boolean is read. A null response yields false.
            var restResult = await _httpService.PostAsync<PaymentServiceHttpResponse<bool>>(url, cardDetails);
            var response = GetResponseData<PaymentServiceHttpResponse<bool>>(restResult);

            await _httpService.HandleTenantHttpResponseErrorMessageAsync(response, response?.ResponseType);

            return response?.Data ?? false;
        }

        public string GetCardTokenizationUrl()
        {
            var url = CompileUrl($"card-tokenization");
            // Unlike the other calls, this returns an absolute URL: the API base is prefixed and
            // the current property parameter is added to the query.
            return $"{ApplicationSettings.ApiUrl}{_urlQueryStringService.GetUrlWithCurrentPropertyParam(url)}";
        }

        public async Task<bool> DeleteCardAsync()
        {
            var url = CompileUrl($"card");
            var restResult = await _httpService.DeleteAsync(url);
            // Only the HTTP success flag is reported; no body is read.
            return restResult.IsSuccessful;
        }

        #region Private Methods

        private string CompileUrl(string relativeUrl)
        {
            if (!string.IsNullOrEmpty(relativeUrl))
            {
                return $"{_routePayment}/{relativeUrl}";
            }

            return $"{_routePayment}";
        }

        #endregion Private Methods
    }
}
