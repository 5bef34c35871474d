/*
 * Contract for signing in, which yields the session, and for signing out.
 */
using System.Threading.Tasks;

namespace Elvaren.Mobile.Services.Identity
{
    public interface IIdentityService
    {
        Task<AuthContext> SignInAsync();

        Task SignOutAsync();
    }
}
