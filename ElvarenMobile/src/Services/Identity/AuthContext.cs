using System;

namespace Elvaren.Mobile.Services.Identity
{
    /// <summary>
    /// The session a sign-in gives: tokens and the claims the app keeps.
    /// </summary>
    public class AuthContext
    {
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTimeOffset ExpiresAt { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Tenant { get; set; }
        public string SubjectId { get; set; }
        public string SystemRole { get; set; }
        public bool IsAuthenticated { get; set; }
    }
}
