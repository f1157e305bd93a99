/*
 * Groups eight service dependencies behind one object implementing IPinViewModelFacade, so a
 * consumer can receive them all through a single reference. Each dependency arrives once through
 * the constructor and is exposed through a property that only the class itself can set. The facade
 * adds no behavior of its own.
 */
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain.Common;

namespace Zensano.Tenant.Domain
{
    public class PinViewModelFacade : IPinViewModelFacade
    {
        public IBroadcastService BroadcastService { get; private set; }
        public ILookupPropertyService LookupPropertyService { get; private set; }
        public IPropertyService PropertyService { get; private set; }
        public IRegistrationManager RegistrationManager { get; private set; }
        public IUserContext UserContext { get; private set; }
        public IUserService UserService { get; private set; }
        public IAccountService AccountService { get; private set; }
        public IToastProvider ToastProvider { get; private set; }

        /// <summary>
        /// Stores the injected instances exactly as given, without null checks, so a missing
        /// dependency only shows up when code uses the matching property.
        /// </summary>
        public PinViewModelFacade(IBroadcastService broadcastService,
                                  ILookupPropertyService lookupPropertyService,
                                  IPropertyService propertyService,
                                  IRegistrationManager registrationManager,
                                  IUserContext userContext,
                                  IUserService userService,
                                  IAccountService accountService,
                                  IToastProvider toastProvider)
        {
            BroadcastService = broadcastService;
            LookupPropertyService = lookupPropertyService;
            PropertyService = propertyService;
            RegistrationManager = registrationManager;
            UserContext = userContext;
            UserService = userService;
            AccountService = accountService;
            ToastProvider = toastProvider;
        }
    }
}
