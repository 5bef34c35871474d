/*
 * Loads the current tenant, optionally with its resources included.
 */
using System.Threading.Tasks;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Services.Tenant
{
    public interface ITenantService
    {
        Task<TenantModel> GetTenantAsync(bool includeResources = false);
    }
}
