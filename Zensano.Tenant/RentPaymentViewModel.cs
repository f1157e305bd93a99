/*
 * Runs a rent payment screen. When the page appears it fetches a payment URL in the background,
 * then moves between loading, error, success, cancelled and web view states. Four boolean flags
 * hold that state. ShowWebView is computed from them and is announced again on every change to
 * them, through a handler that the constructor subscribes. The IsSuccess setter also picks the bot
 * image and both message strings, so the result text follows that flag.
 */
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Domain;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public class RentPaymentViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        #region constructors

        public RentPaymentViewModel(IRentService rentService, RentInfo rentInfo) : base()
        {
            RentService = rentService;
            RentInfo = rentInfo;

            // Subscribing here ties the ShowWebView notification to every later flag change for
            // the life of this instance.
            PropertyChanged += RentPaymentViewModel_PropertyChanged;
        }
        #endregion

        #region properties
        RentInfo RentInfo { get; }
        IRentService RentService { get; }

        public override string LeftIcon => Images.ArrowLeftIcon;
        public override EventHandler LeftIconClick => null;
        public override Color LeftIconColor => Color.Default;
        public override string PageTitle => "Rent";
        #endregion

        #region backing fields
        ImageSource _botType;
        string _messageBold;
        string _messageRegular;
        bool isCancelled;
        bool isError;
        bool isLoading;
        bool isSuccess;
        string rentPaymentUrl;
        #endregion

        #region expanded properties
        public ImageSource BotType
        {
            get { return _botType; }
            set
            {
                SetProperty(ref _botType, value);
            }
        }
        public bool IsCancelled
        {
            get { return isCancelled; }
            set
            {
                SetProperty(ref isCancelled, value);
            }
        }
        public bool IsError
        {
            get { return isError; }
            set
            {
                SetProperty(ref isError, value);
            }
        }
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                SetProperty(ref isLoading, value);
            }
        }
        public bool IsSuccess
        {
            get { return isSuccess; }
            set
            {
                SetProperty(ref isSuccess, value);

                // Both branches set the image and the text, so the IsSuccess = false done before
                // each fetch also loads the failure message that the error state later shows.
                if (isSuccess)
                {
                    BotType = ImageSource.FromFile(Images.BotCongratulations164);
                    MessageBold = "Payment successful!";
                    MessageRegular = "Your data will be updated soon.";
                }
                else
                {
                    BotType = ImageSource.FromFile(Images.BotExclamation);
                    MessageBold = "Something went wrong.";
                    MessageRegular = "Please try again later.";
                }
            }
        }
        public string MessageBold
        {
            get { return _messageBold; }
            set
            {
                SetProperty(ref _messageBold, value);
            }
        }
        public string MessageRegular
        {
            get { return _messageRegular; }
            set
            {
                SetProperty(ref _messageRegular, value);
            }
        }
        public string RentPaymentUrl
        {
            get { return rentPaymentUrl; }
            set
            {
                SetProperty(ref rentPaymentUrl, value);
            }
        }
        /// <summary>
        /// True only when all four flags are false. It has no setter, so its change notice comes
        /// from the handler at the bottom.
        /// </summary>
        public bool ShowWebView => !IsLoading && !IsError && !IsSuccess && !IsCancelled;
        #endregion

        #region overridden methods
        public override void OnAppearing()
        {
            base.OnAppearing();

            // This call is not awaited and returns at once, so each appearance starts a new fetch.
            GetRentPaymentUrlAsync();
        }
        #endregion

        #region methods
        public void GetRentPaymentUrlAsync()
        {
            // Set on the calling thread before the background work begins, so the loading state is
            // in place at once.
            IsLoading = true;
            IsSuccess = false;

            // The returned task is discarded and never observed, and the service call runs off the
            // UI thread.
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                string rentPaymentUrl = null;
                try
                {
                    // If this throws, the empty catch leaves rentPaymentUrl null, and the
                    // main-thread block treats that the same as an empty URL.
                    rentPaymentUrl = await RentService.GetRentPaymentUrlAsync(RentInfo);
                }
                catch (Exception)
                {
                }
                // The flag and URL updates are sent back to the main thread because the UI listens
                // to their change notices.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (string.IsNullOrEmpty(rentPaymentUrl))
                    {
                        // IsLoading is cleared only here. The other branch assigns the URL and
                        // leaves IsLoading as it was.
                        IsError = true;
                        IsLoading = false;
                    }
                    else
                    {
                        IsError = false;
                        RentPaymentUrl = rentPaymentUrl;
                    }
                });
            });
        }
        #endregion

        /// <summary>
        /// Reacts to change notices for the four flags that ShowWebView reads, and re-raises them
        /// as a ShowWebView change so bindings to it refresh.
        /// </summary>
        private void RentPaymentViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case nameof(IsError):
                case nameof(IsSuccess):
                case nameof(IsLoading):
                case nameof(IsCancelled):
                    {
                        RaisePropertyChanged(nameof(ShowWebView));
                        break;
                    }
            }
        }
    }
}
