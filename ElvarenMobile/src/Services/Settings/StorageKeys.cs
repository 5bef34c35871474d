/*
 * String keys under which the settings service stores the session tokens, the signed-in user's
 * details and the app preferences. View models read values such as the system role, the site and
 * the sound flag through these constants, so renaming a value changes where the setting is stored.
 */
namespace Elvaren.Mobile.Services.Settings
{
    /// <summary>
    /// Keys of the stored settings; the tokens and the user's identity are kept in secure storage.
    /// </summary>
    public static class StorageKeys
    {
        public const string AccessToken = "access_token";
        public const string AccessTokenExpiresAt = "access_token_expires_at";
        public const string IdToken = "id_token";
        public const string RefreshToken = "refresh_token";
        public const string IsLoggedOn = "is_logged_on";
        public const string LastRefreshedAt = "last_refreshed_at";
        public const string UserId = "user_id";
        public const string Name = "name";
        public const string Email = "email";
        public const string Tenant = "tenant";
        public const string SystemRole = "system_role";
        /// <summary>
        /// Holds a site key; LoadTenant falls back to it when no site is passed.
        /// </summary>
        public const string Site = "site";
        public const string AllowAnonymousRequests = "allow_anonymous_requests";
        public const string UseShortIssueManagementFlow = "use_short_issue_management_flow";
        public const string UseSoundEffects = "use_sound_effects";
        public const string IsManualCodeEntryHidden = "is_manual_code_entry_hidden";
    }
}
