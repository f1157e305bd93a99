/*
 * Wraps the tenant app's ticket endpoints on a remote API behind async methods, building each
 * route from one base path and sending it through the injected HTTP service. Read methods unwrap
 * responses with the base class's helpers and convert server timestamps to the device's local time
 * before returning them. GetTickets builds on FindTicketAsync and maps its page of DTOs into
 * lighter Ticket objects. PostTicketAsync sends a multipart form holding a JSON model and any
 * photos. Depending on the method, a failed call comes back as null, an empty sequence, an empty
 * details object or an error result.
 */
using Zensano.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class TicketService : Services.BaseCommunicationService, ITicketService
    {
        public TicketService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        /// <summary>
        /// Base route that every URL in this class extends with a further segment.
        /// </summary>
        private const string _routeTicket = "mobile/tenant-app/ticket";
        IHttpService _httpService { get; }

        public async Task<IEnumerable<BaseLookup>> FindPreferredAppointmentsAsync()
        {
            string url = $"{_routeTicket}/preferred-appointments";
            var response = await _httpService.GetAsync<IEnumerable<BaseLookup>>(url, HttpStatusCode.OK);
            IEnumerable<BaseLookup> availableOptions = GetResponseData(response);

            return availableOptions;
        }

        public async Task<FindTicketResponse> FindTicketAsync(FindTicketModel model)
        {
            // Only the page size from the model goes into the query string, under the parameter
            // name kept in UrlQueryStringService.KnownParams.
            string url = $"{_routeTicket}/?{UrlQueryStringService.KnownParams.PageSize}={model.PageSize}";
            var response = await _httpService.GetAsync<FindTicketResponse>(url, HttpStatusCode.OK);

            if (IsResponseSuccess(response))
            {
                // Timestamps are rewritten in place on the returned DTOs, so callers get local
                // times; a null AppointmentDate stays null.
                foreach (var ticketDto in response.Data.Item)
                {
                    ticketDto.DateUpdated = ticketDto.DateUpdated.ToLocalTime();
                    ticketDto.DateCreated = ticketDto.DateCreated.ToLocalTime();
                    ticketDto.AppointmentDate = ticketDto.AppointmentDate?.ToLocalTime();
                }
                return response.Data;
            }

            // An unsuccessful response yields null, so callers such as GetTickets must null-check.
            return null;
        }

        public async Task<IEnumerable<BaseLookup>> FindUnitsAsync()
        {
            string url = $"{_routeTicket}/unit";
            var response = await _httpService.GetAsync<IEnumerable<BaseLookup>>(url, HttpStatusCode.OK);
            IEnumerable<BaseLookup> units = GetResponseData(response);

            return units;
        }

        public async Task<TicketDetails> GetTicketDetails(Guid ticketId)
        {
            string url = $"{_routeTicket}/{ticketId}";
            var response = await _httpService.GetAsync<TicketDto>(url, HttpStatusCode.OK);
            var ticket = GetResponseData(response);
            // The result object is created before the null check, so a failed lookup returns an
            // empty TicketDetails rather than null and callers must inspect its fields.
            var ticketDetails = new TicketDetails();

            if (ticket != null)
            {
                ticketDetails.Subject = ticket.Subject;
                ticketDetails.Complaint = ticket.Complaint;
                ticketDetails.CategoryAbrv = ticket.CategoryAbrv;
                ticketDetails.CategoryName = ticket.CategoryName;
                ticketDetails.TicketFileEntryIds = ticket.TicketFileEntryIds;
                ticketDetails.DateCreated = ticket.DateCreated.ToLocalTime();
                ticketDetails.TicketNumber = ticket.TicketNumber;
                ticketDetails.UnitName = ticket.UnitName;
                ticketDetails.Id = ticket.Id;
                ticketDetails.StatusId = ticket.StatusId;
            }

            return ticketDetails;
        }

        public async Task<IEnumerable<TicketLogDto>> GetTicketLogs(Guid ticketId)
        {
            string url = $"{_routeTicket}/log/{ticketId}";
            // Sends the device's UTC offset in minutes, so a device at UTC+2 sends "120".
            var header = new Dictionary<string, string> { { "X-Client-Offset", DateTimeOffset.Now.Offset.TotalMinutes.ToString() } };
            var response = await _httpService.GetAsync<IEnumerable<TicketLogDto>>(url, HttpStatusCode.OK, additionalHeaders: header);

            if (IsResponseSuccess(response))
            {
                foreach (var ticket in response.Data)
                {
                    ticket.DateUpdated = ticket.DateUpdated.ToLocalTime();
                    ticket.DateCreated = ticket.DateCreated.ToLocalTime();
                }
                return response.Data;
            }

            return null;
        }

        public async Task<IEnumerable<Ticket>> GetTickets()
        {
            // Asks for a single page of up to 1000 tickets, so any tickets beyond that page are
            // not returned.
            var ticketResponse = await FindTicketAsync(new FindTicketModel { Open = true, PageSize = 1000 });

            // A null response and an empty page both lead to an empty sequence, so this method
            // never returns null.
            if (ticketResponse?.Item?.Any() == true)
            {
                // The Select is lazy, so the mapping runs again on each enumeration; DateCreated
                // is already local because FindTicketAsync converted it.
                return ticketResponse.Item.Select(p => new Ticket
                {
                    Id = p.Id,
                    Complaint = p.Complaint,
                    DateCreated = p.DateCreated,
                    Subject = p.Subject,
                    TicketNumber = p.TicketNumber,
                    UnitName = p.UnitName,
                    AppointmentDate = p.AppointmentDate,
                    AppointmentIsSet = p.AppointmentIsSet,
                    StatusId = p.StatusId
                });
            }

            return Enumerable.Empty<Ticket>();
        }

        public async Task MarkTicketAsRead(Guid ticketId)
        {
            string url = $"{_routeTicket}/seen/{ticketId}";
            await _httpService.PutAsync(url);
        }

        public async Task<MaintenanceRequestResult> PostTicketAsync(MainteananceRequest model, IEnumerable<FileParameter> photos)
        {
            string url = $"{_routeTicket}/";
            var request = new List<KeyValuePair<string, object>>();
            // The model travels as a JSON string under the "model" key, and each photo is added
            // under the same "file" key, once per photo.
            request.Add(new KeyValuePair<string, object>("model", Newtonsoft.Json.JsonConvert.SerializeObject(model)));
            if (photos?.Any() == true)
            {
                foreach (var photo in photos)
                {
                    request.Add(new KeyValuePair<string, object>("file", photo));
                }
            }
            var response = await _httpService.TryOrThrowMultiPart<TicketDto>(url, request);
            // There are three outcomes: a failed response gives Error with its message, a
            // successful one gives Success with the new Id, and a null response gives Error with
            // no message.
            if (response != null && !response.IsSuccess)
            {
                return new MaintenanceRequestResult { Status = MaintenanceRequestStatus.Error, Error = response.Error };
            }
            return response != null ? new MaintenanceRequestResult { Status = MaintenanceRequestStatus.Success, Id = response.Id } :
                    new MaintenanceRequestResult
                    {
                        Status = MaintenanceRequestStatus.Error
                    };
        }


    }
}
