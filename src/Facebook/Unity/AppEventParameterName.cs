namespace Facebook.Unity
{
    /// <summary>
    /// Collection of parameter names constants that can be used to provide further details about app events.
    /// </summary>
    public static class AppEventParameterName
    {
        /// <summary>
        /// Parameter key used to specify an ID for the specific piece of content being logged about.
        ///  Could be an EAN, article identifier, etc., depending on the nature of the app.
        /// </summary>
        public const string ContentID = "fb_content_id";

        /// <summary>
        /// Parameter key used to specify the generic type
        /// for the  content  corresponding to this event.
        /// e.g. "product", "product_group", "article", "destination", etc.
        /// </summary>
        public const string ContentType = "fb_content_type";

        /// <summary>
        /// Parameter key used to specify currency used with logged amount.
        /// </summary>
        public const string Currency = "fb_currency";

        /// <summary>
        /// Parameter key used to specify description appropriate to the event being logged.
        /// E.g., the name of the achievement unlocked in the <see cref="FBUnity.AppEvent.EventNameAchievementUnlocked"/> event.
        /// </summary>
        public const string Description = "fb_description";

        /// <summary>
        /// Parameter key used to specify the level achieved in a
        /// <see cref="FBUnity.AppEvent.EventNameAchievementUnlocked"/> event.
        /// </summary>
        public const string Level = "fb_level";

        /// <summary>
        /// Parameter key used to specify the maximum rating available
        /// in the <see cref="FBUnity.AppEvent.EventNameRated"/> event.
        /// </summary>
        public const string MaxRatingValue = "fb_max_rating_value";

        /// <summary>
        /// Parameter key used to specify the number of items when checking out.
        /// </summary>
        public const string NumItems = "fb_num_items";

        /// <summary>
        /// Parameter key used to specify whether payment info is available
        /// in the <see cref="FBUnity.AppEvent.EventNameAddedPaymentInfo"/> event.
        /// </summary>
        public const string PaymentInfoAvailable = "fb_payment_info_available";

        /// <summary>
        /// Parameter key used to specify method user has used to register for the app,
        /// e.g., "Facebook", "email", "Twitter", etc. as used in the <see cref="FBUnity.AppEvent.EventNameAddedPaymentInfo"/> event.
        /// </summary>
        public const string RegistrationMethod = "fb_registration_method";

        /// <summary>
        /// Parameter key used to specify the string provided by the user for a search operation.
        /// </summary>
        public const string SearchString = "fb_search_string";

        /// <summary>
        /// Parameter key used to specify whether the activity being measured was succesful or not.
        /// See <see cref="FBUnity.AppEventParameterValue.True"/> and <see cref="FBUnity.AppEventParameterValue.False"/>.
        /// </summary>
        public const string Success = "fb_success";
    }
}
