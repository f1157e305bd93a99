/*
 * Builds the texts for a screen that confirms event attendance. It shows the event's name,
 * property, location and local start time, and a sentence naming the guests who attend, with "you"
 * added when the user participates. Both texts are rebuilt from the stored event detail each time
 * they are read. The two commands set the busy flag and then navigate back, either one page or to
 * the root.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Linq;
using System.Windows.Input;
using Zensano.Data;
using AsyncCommand = Xamarin.CommunityToolkit.ObjectModel.AsyncCommand;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class SuccessfulEventAttendanceViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        public SuccessfulEventAttendanceViewModel(EventDetailDto eventDetailDto)
        {
            _eventDetail = eventDetailDto;
            OkCommand = new AsyncCommand(HandleOkCommand);
            EditAttendeesCommand = new AsyncCommand(HandleEditAttendeesCommand);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Falls back to an empty title when no event detail was passed in.
        /// </summary>
        public override string PageTitle => _eventDetail?.Name ?? string.Empty;

        public override string LeftIcon => Images.BlueLeftArrow18;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        public string EventInfoText => GetEventInfo();

        public string AttendeesListText => GetListOfAttenders();

        public ICommand OkCommand { get; set; }

        public ICommand  EditAttendeesCommand { get;set; }


        #region Implementation

        async Task HandleEditAttendeesCommand()
        {
            IsBusy = true;

            // Pops only the current page off the navigation stack.
            await NavPage.PopPageAsync();
        }

        async Task HandleOkCommand()
        {
            IsBusy = true;

            await NavPage.PopToRootAsync(); 
        }

        string GetListOfAttenders()
        {
            var text = string.Empty;

            // A null detail or guest list gives zero, which skips the loop and leaves the
            // capitalized "YouCapital" wording.
            var count = _eventDetail?.EventGuests?.Count() ?? 0;

            for (int i = 0; i < count; i++)
            {
                var guest = _eventDetail.EventGuests.ToList()[i];

                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Separators go before each name after the first. Without participation,
                    // guests A, B, C give "A, B and C". With participation, only commas are used
                    // here, since "and you" is added after the last name.
                    if(count == 2 && !_eventDetail.IsParticipating)
                    {
                        text = $"{text} {LocalizedString("and")} ";
                    }
                    else if (count > 2 && !_eventDetail.IsParticipating)
                    {
                        if (i == (count - 1))
                            text = $"{text} {LocalizedString("and")} ";
                        else
                            text = $"{text}, ";
                    }
                    else if(count >= 2 && _eventDetail.IsParticipating)
                    {
                        text += ", ";
                    }
                }

                var name = $"{guest.FirstName} {guest.LastName}";
                
                text += name;

                // With a single guest and participation this yields "A and you".
                if(count == 1 && _eventDetail.IsParticipating)
                {
                    text = $"{text} {LocalizedString("and")} {LocalizedString("you")}";
                }
                else if(count >= 2 && _eventDetail.IsParticipating)
                {
                    if(i == (count -1))
                        text = $"{text} {LocalizedString("and")} {LocalizedString("you")} ";
                }
            }

            // Empty text means there were no guests, so the user alone is named.
            text = string.IsNullOrWhiteSpace(text) ? $"{LocalizedString("YouCapital")}" : $"{text}";

            return $"{text} {LocalizedString("areAttending")}:";
        }

        string GetEventInfo()
        {
            // The start time is shown in device-local time, as month/day/year and a 12-hour clock
            // with an AM/PM marker.
            return $"{_eventDetail?.Name}\n{_eventDetail?.PropertyName} @ {_eventDetail?.EventLocation}\n{_eventDetail?.StartDate.ToLocalTime().ToString("MM/dd/yyyy @ hh:mm tt")}";   
        }

        #endregion


        #region Fields

        EventDetailDto _eventDetail;

        bool _isBusy;

        #endregion
    }
}
