/*
 * Maps code-level names to image resource names and wraps each name in a Xamarin.Forms
 * ImageSource, so views refer to artwork through one place instead of repeating string literals.
 * Every entry is a pair: a string property whose getter returns a bare resource name with no
 * extension, and a matching Source property that passes that same property to
 * ImageSource.FromFile. Nothing is stored, so both getters run on every access, and each read of a
 * Source property yields a new FileImageSource. The class holds no shared state and needs no call
 * order. Turning a name into an actual file is left to each platform when the image is loaded.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// The class has no fields, constructor or static initializer, so reading any member triggers
    /// no setup and depends on no earlier call. Because the members are properties rather than
    /// const fields, other assemblies read the literal at run time instead of copying it in at
    /// build time. The cost is that these names can't appear in switch case labels or attribute
    /// arguments, while XAML can still reach them through x:Static.
    /// </summary>
    public static class Images
    {
        /// <summary>
        /// Read the plain string when only the resource name is needed, for example for a
        /// string-typed binding or a comparison. The Source twin reads through this property
        /// instead of repeating the literal, so changing the literal here also changes what the
        /// Source loads, and the two can't drift apart.
        /// </summary>
        public static string ActiveTicketsOrUnpaidRentsArrow
            => "active_tickets_or_unpaid_rents_arrow";
        /// <summary>
        /// The expression-bodied getter calls ImageSource.FromFile again on each read. Two reads
        /// therefore give two distinct FileImageSource objects that both name
        /// active_tickets_or_unpaid_rents_arrow, so a caller that compares sources by reference or
        /// wants to reuse one object must keep the result itself.
        /// </summary>
        public static ImageSource ActiveTicketsOrUnpaidRentsArrowSource
            => ImageSource.FromFile(ActiveTicketsOrUnpaidRentsArrow);
        /// <summary>
        /// The property name and the literal follow different conventions: AirConditioningRequest
        /// resolves to ic_air_conditioning_36. Only the literal decides which file is loaded, so
        /// renaming the asset means editing this one string and leaving callers untouched.
        /// </summary>
        public static string AirConditioningRequest
            => "ic_air_conditioning_36";
        public static ImageSource AirConditioningRequestSource
            => ImageSource.FromFile(AirConditioningRequest);
        /// <summary>
        /// Names such as this one are bare words with no suffix. The literal goes to FromFile
        /// exactly as written, because nothing here adds a folder, an extension or a scale suffix.
        /// </summary>
        public static string Amenities
            => "amenities";
        /// <summary>
        /// FromFile only records the name in the returned source. Nothing in this class checks that
        /// a file called amenities exists, so a misspelt literal is not caught when the source is
        /// created; it only shows up when a view tries to draw the image.
        /// </summary>
        public static ImageSource AmenitiesSource
            => ImageSource.FromFile(Amenities);
        public static string AppliancesRequest
            => "appliances_request";
        public static ImageSource AppliancesRequestSource
            => ImageSource.FromFile(AppliancesRequest);
        /// <summary>
        /// Arrow entries appear under several unrelated names, for example arrow_left_icon here,
        /// blue_left_arrow_18, left_arrow_icon_document and ArrowRight further down. Each maps to
        /// its own file, so choose by the literal rather than by the similarity of the property
        /// names.
        /// </summary>
        public static string ArrowLeftIcon
            => "arrow_left_icon";
        public static ImageSource ArrowLeftIconSource
            => ImageSource.FromFile(ArrowLeftIcon);
        public static string BellIcon16
            => "bell_icon_16";
        public static ImageSource BellIcon16Source
            => ImageSource.FromFile(BellIcon16);
        /// <summary>
        /// Bin24 returns bin24, with no underscore before the digits, while BinIcon16 returns
        /// bin_icon_16. These are two separate resources and do not follow one naming pattern.
        /// </summary>
        public static string Bin24
            => "bin24";
        public static ImageSource Bin24Source
            => ImageSource.FromFile(Bin24);
        public static string BinIcon16
           => "bin_icon_16";
        public static ImageSource BinIcon16Source
            => ImageSource.FromFile(BinIcon16);
        public static string BlackStaple20
            => "black_staple_20";
        public static ImageSource BlackStaple20Source
            => ImageSource.FromFile(BlackStaple20);
        /// <summary>
        /// The same colour-and-shape words recur across entries with different literals, for
        /// example blue_arrow_button here and blue_left_arrow_18 below. Match a file to a property
        /// only by its exact string.
        /// </summary>
        public static string BlueArrowButton
            => "blue_arrow_button";
        public static ImageSource BlueArrowButtonSource
            => ImageSource.FromFile(BlueArrowButton);
        public static string BlueBellIcon
            => "bell_blue_icon";
        public static ImageSource BlueBellIconSource
            => ImageSource.FromFile(BlueBellIcon);
        public static string BlueCameraIcon
            => "blue_camera_icon";
        public static ImageSource BlueCameraIconSource
            => ImageSource.FromFile(BlueCameraIcon);
        public static string BlueLeftArrow18
            => "blue_left_arrow_18";
        public static ImageSource BlueLeftArrow18Source
            => ImageSource.FromFile(BlueLeftArrow18);
        public static string BlueStaple20
            => "blue_staple_20";
        public static ImageSource BlueStaple20Source
            => ImageSource.FromFile(BlueStaple20);
        public static string BookmarksDocument14
            => "bookmarks_document_14";
        public static ImageSource BookmarksDocument14Source
            => ImageSource.FromFile(BookmarksDocument14);
        /// <summary>
        /// The bot-themed entries that follow mix lowercase literals, such as bot_chat_icon_32,
        /// with mixed-case ones, such as Bot_Exclamation and Bot_locked_acc. Each literal is passed
        /// through with its case unchanged.
        /// </summary>
        public static string BotChatIcon32
            => "bot_chat_icon_32";
        public static ImageSource BotChatIcon32Source
            => ImageSource.FromFile(BotChatIcon32);
        public static string BotCongratulations164
            => "bot_congratulations_164";
        public static ImageSource BotCongratulations164Source
            => ImageSource.FromFile(BotCongratulations164);
        /// <summary>
        /// The capital B and the underscore are kept exactly as written. No case is normalised
        /// anywhere in this class, so the file must carry this same spelling for the lookup to find
        /// it.
        /// </summary>
        public static string BotExclamation
            => "Bot_Exclamation";
        public static ImageSource BotExclamationSource
            => ImageSource.FromFile(BotExclamation);
        public static string BotInformationIcon129
            => "bot_information_icon_129";
        public static ImageSource BotInformationIcon129Source
            => ImageSource.FromFile(BotInformationIcon129);
        public static string BotLocationIcon254
            => "bot_location_icon_254";
        public static ImageSource BotLocationIcon254Source
            => ImageSource.FromFile(BotLocationIcon254);
        /// <summary>
        /// Bot_locked_acc starts with a capital letter and then continues in lowercase. Like every
        /// other literal here, it goes to FromFile unchanged.
        /// </summary>
        public static string BotLockedAcc
            => "Bot_locked_acc";
        public static ImageSource BotLockedAccSource
            => ImageSource.FromFile(BotLockedAcc);
        public static string BotMagnifierIcon
            => "bot_magnifier_icon";
        public static ImageSource BotMagnifierIconSource
            => ImageSource.FromFile(BotMagnifierIcon);
        public static string BotQuestionIcon
            => "bot_question_icon";
        public static ImageSource BotQuestionIconSource
            => ImageSource.FromFile(BotQuestionIcon);
        public static string BotWelcomeIcon155
            => "bot_welcome_icon_155";
        public static ImageSource BotWelcomeIcon155Source
            => ImageSource.FromFile(BotWelcomeIcon155);
        /// <summary>
        /// The logo literal bmx_logo carries no digits, while the resident logos further down do;
        /// the digits are simply part of each name as written.
        /// </summary>
        public static string BmxLogo
            => "bmx_logo";
        public static ImageSource BmxLogoSource
            => ImageSource.FromFile(BmxLogo);
        public static string Calendar17
            => "calendar_17";
        public static ImageSource Calendar17Source
            => ImageSource.FromFile(Calendar17);
        public static string CameraIcon24
            => "camera_icon_24";
        public static ImageSource CameraIcon24Source
            => ImageSource.FromFile(CameraIcon24);
        public static string Car16
            => "car_16";
        public static ImageSource Car16Source
            => ImageSource.FromFile(Car16);
        /// <summary>
        /// The card brand entries share the pattern card_&lt;brand&gt;_h&lt;digits&gt;. Most of
        /// them end in h25, while CardDiscover and CardVisa end in h17. Code that builds these
        /// names from a brand string would have to repeat those differences exactly, which is why
        /// fixed properties are used here instead.
        /// </summary>
        public static string CardAmex
            => "card_amex_h25";
        public static ImageSource CardAmexSource
            => ImageSource.FromFile(CardAmex);
        public static string CardDiners
            => "card_diners_h25";
        public static ImageSource CardDinersSource
            => ImageSource.FromFile(CardDiners);
        /// <summary>
        /// This is one of the two card entries ending in _h17 rather than _h25; callers get
        /// whichever file that literal names.
        /// </summary>
        public static string CardDiscover
            => "card_discover_h17";
        public static ImageSource CardDiscoverSource
            => ImageSource.FromFile(CardDiscover);
        /// <summary>
        /// The property is spelled CardJCB, while the literal is lowercase: card_jcb_h25.
        /// </summary>
        public static string CardJCB
            => "card_jcb_h25";
        public static ImageSource CardJCBSource
            => ImageSource.FromFile(CardJCB);
        public static string CardMaestro
            => "card_maestro_h25";
        public static ImageSource CardMaestroSource
            => ImageSource.FromFile(CardMaestro);
        public static string CardMastercard
            => "card_mastercard_h25";
        public static ImageSource CardMastercardSource
            => ImageSource.FromFile(CardMastercard);
        public static string CardUnionPay
            => "card_unionpay_h25";
        public static ImageSource CardUnionPaySource
            => ImageSource.FromFile(CardUnionPay);
        /// <summary>
        /// The second card entry ending in _h17, alongside CardDiscover above.
        /// </summary>
        public static string CardVisa
            => "card_visa_h17";
        public static ImageSource CardVisaSource
            => ImageSource.FromFile(CardVisa);
        /// <summary>
        /// CarGray16 and Car16 above name two separate files, car_gray_16 and car_16. The variant
        /// comes only from the literal, not from any colour setting in code.
        /// </summary>
        public static string CarGray16
            => "car_gray_16";
        public static ImageSource CarGray16Source
            => ImageSource.FromFile(CarGray16);
        /// <summary>
        /// The maintenance request categories use two literal styles: an ic_ prefix with _36
        /// (carpentry, heat, air conditioning, windows screens) and a _request suffix (appliances,
        /// electrical, plumbing and others). Only the literal matters when the image is loaded.
        /// </summary>
        public static string CarpentryRequest
            => "ic_carpentry_36";
        public static ImageSource CarpentryRequestSource
            => ImageSource.FromFile(CarpentryRequest);
        public static string CautionIcon18
            => "caution_icon_18";
        public static ImageSource CautionIcon18Source
            => ImageSource.FromFile(CautionIcon18);
        public static string ChatQuicklink32
            => "chat_quicklink_32";
        public static ImageSource ChatQuicklink32Source
            => ImageSource.FromFile(ChatQuicklink32);
        /// <summary>
        /// CheckIcon14 returns check_icon_14, while CheckIcon16 below returns ic_check_16. The two
        /// check icons use different prefixes, so the number in the property name alone does not
        /// tell you the file name.
        /// </summary>
        public static string CheckIcon14
            => "check_icon_14";
        public static ImageSource CheckIcon14Source
            => ImageSource.FromFile(CheckIcon14);
        public static string CheckIcon16
            => "ic_check_16";
        public static ImageSource CheckIcon16Source
            => ImageSource.FromFile(CheckIcon16);
        public static string ChoosePhotoIcon24
            => "choose_photo_icon_24";
        public static ImageSource ChoosePhotoIcon24Source
            => ImageSource.FromFile(ChoosePhotoIcon24);
        /// <summary>
        /// The property is named Circle17, but the getter returns circle_18, so the file loaded is
        /// circle_18. Renaming the property would not change the file; editing this literal would.
        /// </summary>
        public static string Circle17
            => "circle_18";
        public static ImageSource Circle17Source
            => ImageSource.FromFile(Circle17);
        public static string CloseButton16
            => "close_button_16";
        public static ImageSource CloseButton16Source
            => ImageSource.FromFile(CloseButton16);
        public static string Cogwheel18
            => "cogwheel_18";
        public static ImageSource Cogwheel18Source
            => ImageSource.FromFile(Cogwheel18);
        /// <summary>
        /// The short literal CommIcon is returned for the longer property name CommunicationIcon,
        /// in mixed case.
        /// </summary>
        public static string CommunicationIcon
            => "CommIcon";
        public static ImageSource CommunicationIconSource
            => ImageSource.FromFile(CommunicationIcon);
        public static string CreditCardOutline24
            => "credit_card_outline_24";
        public static ImageSource CreditCardOutline24Source
            => ImageSource.FromFile(CreditCardOutline24);
        /// <summary>
        /// CTImagePlaceholder returns ct_image_placeholder, so the capitalised prefix in the
        /// property name becomes lowercase in the literal.
        /// </summary>
        public static string CTImagePlaceholder
            => "ct_image_placeholder";
        public static ImageSource CTImagePlaceholderSource
            => ImageSource.FromFile(CTImagePlaceholder);
        public static string DarkBlueRightArrow
            => "dark_blue_right_arrow";
        public static ImageSource DarkBlueRightArrowSource
            => ImageSource.FromFile(DarkBlueRightArrow);
        public static string EditIcon16
            => "edit_icon_16";
        public static ImageSource EditIcon16Source
            => ImageSource.FromFile(EditIcon16);
        public static string ElectricalRequest
            => "electrical_request";
        public static ImageSource ElectricalRequestSource
            => ImageSource.FromFile(ElectricalRequest);
        public static string EmailIcon18
            => "email_icon_18";
        public static ImageSource EmailIcon18Source
            => ImageSource.FromFile(EmailIcon18);
        public static string ExterminatorRequest
            => "exterminator_request";
        public static ImageSource ExterminatorRequestSource
            => ImageSource.FromFile(ExterminatorRequest);
        /// <summary>
        /// The quicklink entries (events, chat, maintenance, rent) all follow
        /// &lt;topic&gt;_quicklink_32, so a new quicklink icon would follow the same pattern for
        /// consistency. Nothing enforces that pattern.
        /// </summary>
        public static string EventsQuicklink32
            => "events_quicklink_32";
        public static ImageSource EventsQuicklink32Source
            => ImageSource.FromFile(EventsQuicklink32);
        public static string FinishedTask14
            => "finished_task_14";
        public static ImageSource FinishedTask14Source
            => ImageSource.FromFile(FinishedTask14);
        public static string FireSafetyRequest
            => "fire_safety_request";
        public static ImageSource FireSafetyRequestSource
            => ImageSource.FromFile(FireSafetyRequest);
        public static string GreyAvatar24
            => "grey_avatar_24";
        public static ImageSource GreyAvatar24Source
            => ImageSource.FromFile(GreyAvatar24);
        /// <summary>
        /// This entry sits among the Grey entries but returns language_icon_24, which has no grey
        /// prefix. Member order in a static class has no effect, so entries can be added anywhere.
        /// </summary>
        public static string LanguageIcon24
            => "language_icon_24";
        public static ImageSource LanguageIcon24Source
            => ImageSource.FromFile(LanguageIcon24);
        public static string GreyBell24
            => "grey_bell_24";
        public static ImageSource GreyBell24Source
            => ImageSource.FromFile(GreyBell24);
        public static string GreyNail24
            => "grey_nail_24";
        public static ImageSource GreyNail24Source
            => ImageSource.FromFile(GreyNail24);
        public static string GreyResetPinIcon24
            => "grey_reset_pin_icon_24";
        public static ImageSource GreyResetPinIcon24Source
            => ImageSource.FromFile(GreyResetPinIcon24);
        /// <summary>
        /// HeatRequest uses the ic_&lt;topic&gt;_36 form, like AirConditioningRequest and
        /// CarpentryRequest.
        /// </summary>
        public static string HeatRequest
            => "ic_heat_36";
        public static ImageSource HeatRequestSource
            => ImageSource.FromFile(HeatRequest);
        /// <summary>
        /// IcCall23 keeps the ic prefix in the property name itself, unlike HeatRequest, whose ic_
        /// appears only in the literal.
        /// </summary>
        public static string IcCall23
            => "ic_call_23";
        public static ImageSource IcCall23Source
            => ImageSource.FromFile(IcCall23);
        public static string IconBotToast60
            => "ic_bot_toast_60";
        public static ImageSource IconBotToast60Source
            => ImageSource.FromFile(IconBotToast60);
        public static string IconLock18
            => "icon_lock_18";
        public static ImageSource IconLock18Source
            => ImageSource.FromFile(IconLock18);
        public static string ImportedDocumentsIcon
            => "imported_documents_icon";
        public static ImageSource ImportedDocumentsIconSource
            => ImageSource.FromFile(ImportedDocumentsIcon);
        public static string InstantPark
            => "instant_park";
        public static ImageSource InstantParkSource
            => ImageSource.FromFile(InstantPark);
        public static string KeysLocksRequest
            => "keys_locks_request";
        public static ImageSource KeysLocksRequestSource
            => ImageSource.FromFile(KeysLocksRequest);
        public static string LeaseBlueIcon23
            => "lease_blue_icon_23";
        public static ImageSource LeaseBlueIcon23Source
            => ImageSource.FromFile(LeaseBlueIcon23);
        public static string LeftArrowDocumentIcon
            => "left_arrow_icon_document";
        public static ImageSource LeftArrowDocumentIconSource
            => ImageSource.FromFile(LeftArrowDocumentIcon);
        public static string LightBlueRightArrow16
            => "light_blue_right_arrow_16";
        public static ImageSource LightBlueRightArrow16Source
            => ImageSource.FromFile(LightBlueRightArrow16);
        /// <summary>
        /// LogOutUserIcon returns logout_icon, so the property name and the file name differ in
        /// both wording and case.
        /// </summary>
        public static string LogOutUserIcon
            => "logout_icon";
        public static ImageSource LogOutUserIconSource
            => ImageSource.FromFile(LogOutUserIcon);
        public static string MagnifierIcon
            => "magnifier_icon";
        public static ImageSource MagnifierIconSource
            => ImageSource.FromFile(MagnifierIcon);
        public static string MaintenanceQuicklink32
            => "maintenance_quicklink_32";
        public static ImageSource MaintenanceQuicklink32Source
            => ImageSource.FromFile(MaintenanceQuicklink32);
        /// <summary>
        /// Megaphone returns a capitalised literal identical to the property name. Such entries
        /// still go through the property, so every caller has one point of reference.
        /// </summary>
        public static string Megaphone
            => "Megaphone";
        public static ImageSource MegaphoneSource
            => ImageSource.FromFile(Megaphone);
        /// <summary>
        /// MyCasaArrowRight returns mycasaarrowright, all lowercase and run together with no
        /// underscores, unlike most literals in this class.
        /// </summary>
        public static string MyCasaArrowRight
            => "mycasaarrowright";
        public static ImageSource MyCasaArrowRightSource
            => ImageSource.FromFile(MyCasaArrowRight);
        public static string MyLease
            => "mylease";
        public static ImageSource MyLeaseSource
            => ImageSource.FromFile(MyLease);
        public static string MyServices
            => "myservices";
        public static ImageSource MyServicesSource
            => ImageSource.FromFile(MyServices);
        /// <summary>
        /// NoImage and Notification return literals spelled and capitalised exactly like their
        /// property names.
        /// </summary>
        public static string NoImage
            => "NoImage";
        public static ImageSource NoImageSource
            => ImageSource.FromFile(NoImage);
        public static string Notification
            => "Notification";
        public static ImageSource NotificationSource
            => ImageSource.FromFile(Notification);
        public static string NumberPadDeleteButton
            => "numberpad_delete_button";
        public static ImageSource NumberPadDeleteButtonSource
            => ImageSource.FromFile(NumberPadDeleteButton);
        public static string OtherRequest
            => "other_request";
        public static ImageSource OtherRequestSource
            => ImageSource.FromFile(OtherRequest);
        public static string PaintPlasterRequest
            => "paint_plaster_request";
        public static ImageSource PaintPlasterRequestSource
            => ImageSource.FromFile(PaintPlasterRequest);
        public static string ParkingListCellIcon14
            => "parking_list_cell_icon_14";
        public static ImageSource ParkingListCellIcon14Source
            => ImageSource.FromFile(ParkingListCellIcon14);
        public static string PlumbingRequest
            => "plumbing_request";
        public static ImageSource PlumbingRequestSource
            => ImageSource.FromFile(PlumbingRequest);
        public static string PlusIcon
            => "plus_icon";
        public static ImageSource PlusIconSource
            => ImageSource.FromFile(PlusIcon);
        public static string PreviewDownloadButton18
            => "preview_download_button_18";
        public static ImageSource PreviewDownloadButton18Source
            => ImageSource.FromFile(PreviewDownloadButton18);
        public static string PropertyBalanceIcon14
            => "property_balance_icon_14";
        public static ImageSource PropertyBalanceIcon14Source
            => ImageSource.FromFile(PropertyBalanceIcon14);
        /// <summary>
        /// QRCode returns qr_code, so the capitalised abbreviation becomes lowercase with an
        /// underscore.
        /// </summary>
        public static string QRCode
            => "qr_code";
        public static ImageSource QRCodeSource
            => ImageSource.FromFile(QRCode);
        public static string ReferAFriend
            => "referafriend";
        public static ImageSource ReferAFriendSource
            => ImageSource.FromFile(ReferAFriend);
        /// <summary>
        /// Remove_icon is capitalised at the start only, while most nearby entries are fully
        /// lowercase.
        /// </summary>
        public static string RemoveIcon
           => "Remove_icon";
        public static ImageSource RemoveIconSource
            => ImageSource.FromFile(RemoveIcon);
        public static string RentArrow11
            => "rent_arrow_11";
        public static ImageSource RentArrow11Source
            => ImageSource.FromFile(RentArrow11);
        public static string RentDetail12
            => "rent_detail_12";
        public static ImageSource RentDetail12Source
            => ImageSource.FromFile(RentDetail12);
        public static string RentListDetailsCheckbox11
            => "rent_list_details_checkbox_11";
        public static ImageSource RentListDetailsCheckbox11Source
            => ImageSource.FromFile(RentListDetailsCheckbox11);
        public static string RentQuicklink32
            => "rent_quicklink_32";
        public static ImageSource RentQuicklink32Source
            => ImageSource.FromFile(RentQuicklink32);
        public static string ResetPinCityBackground
            => "reset_pin_city_background";
        public static ImageSource ResetPinCityBackgroundSource
            => ImageSource.FromFile(ResetPinCityBackground);
        /// <summary>
        /// The property is named ResidentLogo255, but the getter returns resident_logo_259. The
        /// literal is what loads, so callers get resident_logo_259 whatever the property name
        /// suggests.
        /// </summary>
        public static string ResidentLogo255
            => "resident_logo_259";
        public static ImageSource ResidentLogo255Source
            => ImageSource.FromFile(ResidentLogo255);
        /// <summary>
        /// Here the number in the property name and the literal agree, unlike ResidentLogo255 just
        /// above.
        /// </summary>
        public static string ResidentLogo393
            => "resident_logo_393";
        public static ImageSource ResidentLogo393Source
            => ImageSource.FromFile(ResidentLogo393);
        public static string ResidentSplashLogo
            => "resident_splash_logo";
        public static ImageSource ResidentSplashLogoSource
            => ImageSource.FromFile(ResidentSplashLogo);
        public static string RightArrowDocumentIcon
            => "right_arrow_icon_document";
        public static ImageSource RightArrowDocumentIconSource
            => ImageSource.FromFile(RightArrowDocumentIcon);
        public static string RoundCheckbox27
            => "round_checkbox_27";
        public static ImageSource RoundCheckbox27Source
            => ImageSource.FromFile(RoundCheckbox27);
        public static string SendMessageCircle30
            => "send_message_circle_30";
        public static ImageSource SendMessageCircle30Source
            => ImageSource.FromFile(SendMessageCircle30);
        public static string SplashBackgroundImage
            => "splash_background_image";
        public static ImageSource SplashBackgroundImageSource
            => ImageSource.FromFile(SplashBackgroundImage);
        public static string SplashBlueArrowIcon16
            => "splash_blue_arrow_icon_16";
        public static ImageSource SplashBlueArrowIcon16Source
            => ImageSource.FromFile(SplashBlueArrowIcon16);
        public static string Staple24
            => "staple_24";
        public static ImageSource Staple24Source
            => ImageSource.FromFile(Staple24);
        /// <summary>
        /// SmartHouseOpenDoor breaks the alphabetical run of nearby entries. Order has no effect on
        /// lookup or behaviour.
        /// </summary>
        public static string SmartHouseOpenDoor
            => "smart_house_open_door";
        public static ImageSource SmartHouseOpenDoorSource
            => ImageSource.FromFile(SmartHouseOpenDoor);
        public static string Support44
            => "support_44";
        public static ImageSource Support44Source
            => ImageSource.FromFile(Support44);
        /// <summary>
        /// The tab icons come as a plain literal and a _clicked literal, for example tab_chat and
        /// tab_chat_clicked. Choosing which one to show, such as on tab selection, is done by
        /// callers, because this class only supplies both names.
        /// </summary>
        public static string TabChatClicked
            => "tab_chat_clicked";
        public static ImageSource TabChatClickedSource
            => ImageSource.FromFile(TabChatClicked);
        public static string TabChat
            => "tab_chat";
        public static ImageSource TabChatSource
            => ImageSource.FromFile(TabChat);
        public static string TabHome
            => "tab_home";
        public static ImageSource TabHomeSource
            => ImageSource.FromFile(TabHome);
        public static string TabHomeClicked
            => "tab_home_clicked";
        public static ImageSource TabHomeClickedSource
            => ImageSource.FromFile(TabHomeClicked);
        /// <summary>
        /// This entry returns tab_lease_clicked. The plain tab icons in this block appear as
        /// separate properties, so check the exact property before relying on a pair existing.
        /// </summary>
        public static string TabLeaseClicked
            => "tab_lease_clicked";
        public static ImageSource TabLeaseClickedSource
            => ImageSource.FromFile(TabLeaseClicked);
        public static string TabMaintenanceClicked
            => "tab_maintenance_clicked";
        public static ImageSource TabMaintenanceClickedSource
            => ImageSource.FromFile(TabMaintenanceClicked);
        public static string TabMaintenance
            => "tab_maintenance";
        public static ImageSource TabMaintenanceSource
            => ImageSource.FromFile(TabMaintenance);
        /// <summary>
        /// The MyCasa tab pair uses the mixed-case literals MyCasaIcon and MyCasaIcon_clicked,
        /// unlike the lowercase tab_ pattern of the other tab icons, while keeping the _clicked
        /// suffix convention.
        /// </summary>
        public static string TabMyCasaIconClicked
            => "MyCasaIcon_clicked";
        public static ImageSource TabMyCasaIconClickedSource
            => ImageSource.FromFile(TabMyCasaIconClicked);
        public static string TabMyCasaIcon
            => "MyCasaIcon";
        public static ImageSource TabMyCasaIconSource
            => ImageSource.FromFile(TabMyCasaIcon);
        public static string TabRentClicked
            => "tab_rent_clicked";
        public static ImageSource TabRentClickedSource
            => ImageSource.FromFile(TabRentClicked);
        public static string TabRent
            => "tab_rent";
        public static ImageSource TabRentSource
            => ImageSource.FromFile(TabRent);
        public static string WhiteArrow16
            => "white_arrow_16";
        public static ImageSource WhiteArrow16Source
            => ImageSource.FromFile(WhiteArrow16);
        public static string WhiteLeftArrow18
            => "white_left_arrow_18";
        public static ImageSource WhiteLeftArrow18Source
            => ImageSource.FromFile(WhiteLeftArrow18);
        /// <summary>
        /// WindowsScreensRequest follows the ic_&lt;topic&gt;_36 form of the other ic_ request
        /// icons.
        /// </summary>
        public static string WindowsScreensRequest
            => "ic_windows_screens_36";
        public static ImageSource WindowsScreensRequestSource
            => ImageSource.FromFile(WindowsScreensRequest);
        public static string PhoneFilledIcon15
            => "phone_filled_icon_15";
        public static ImageSource PhoneFilledIcon15Source
          => ImageSource.FromFile(PhoneFilledIcon15);
        /// <summary>
        /// The literal messages_icon16 has no underscore before the digits, while the property is
        /// named MessagesIcon16. RecipientIcon16 below does the same.
        /// </summary>
        public static string MessagesIcon16
            => "messages_icon16";
        public static ImageSource MessagesIcon16Source
          => ImageSource.FromFile(MessagesIcon16);
        /// <summary>
        /// The literal is lowercase with an underscore, butterflymx_mycasa, even though the
        /// property name is mixed case.
        /// </summary>
        public static string ButterflyMXMyCasa
            => "butterflymx_mycasa";
        public static ImageSource ButterflyMXMyCasaSource
          => ImageSource.FromFile(ButterflyMXMyCasa);
        public static string Clock16
            => "clock_16";
        public static ImageSource Clock16Source
          => ImageSource.FromFile(Clock16);
        public static string RecipientIcon16
            => "recipient_icon16";
        public static ImageSource RecipientIcon16Source
          => ImageSource.FromFile(RecipientIcon16);
        /// <summary>
        /// This entry and the three after it return literals identical to their property names,
        /// with the trailing 2 kept. The getter adds no renaming, only a single place to change the
        /// name.
        /// </summary>
        public static string Linnewood2
            => "Linnewood2";
        public static ImageSource Linnewood2Source
          => ImageSource.FromFile(Linnewood2);
        public static string NewHaven2
            => "NewHaven2";
        public static ImageSource NewHaven2Source
          => ImageSource.FromFile(NewHaven2);
        public static string Revona2
            => "Revona2";
        public static ImageSource Revona2Source
          => ImageSource.FromFile(Revona2);
        public static string Obvemex2
            => "Obvemex2";
        public static ImageSource Obvemex2Source
          => ImageSource.FromFile(Obvemex2);
        /// <summary>
        /// From this entry on, most literals are PascalCase words identical to their property
        /// names. AnnouncementsIcon is the exception, returning announcements_icon.
        /// </summary>
        public static string ArrowRight
            => "ArrowRight";
        public static ImageSource ArrowRightSource
          => ImageSource.FromFile(ArrowRight);
        public static string Events
            => "Events";
        public static ImageSource EventsSource
         => ImageSource.FromFile(Events);
        public static string PropertyIcon
            => "PropertyIcon";
        public static ImageSource PropertyIconSource
        => ImageSource.FromFile(PropertyIcon);
        public static string UserIcon
          => "UserIcon";
        public static ImageSource UserIconSource
         => ImageSource.FromFile(UserIcon);
        public static string TaskIcon
         => "TaskIcon";
        public static ImageSource TaskIconSource
         => ImageSource.FromFile(TaskIcon);
        public static string AdultsOnly
         => "AdultsOnly";
        public static ImageSource AdultsOnlySource
         => ImageSource.FromFile(AdultsOnly);
        /// <summary>
        /// AnnouncementsIcon returns the snake_case literal announcements_icon, so the literal
        /// style can't be inferred from where an entry sits in the class.
        /// </summary>
        public static string AnnouncementsIcon
         => "announcements_icon";
        public static ImageSource AnnouncementsIconSource
         => ImageSource.FromFile(AnnouncementsIcon);
        /// <summary>
        /// AgeLimit is the last pair. Its Source, like every other Source here, calls FromFile on
        /// each read and caches nothing.
        /// </summary>
        public static string AgeLimit
         => "AgeLimit";
        public static ImageSource AgeLimitSource
         => ImageSource.FromFile(AgeLimit);
    }
}
