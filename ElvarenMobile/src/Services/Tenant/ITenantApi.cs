/*
 * Declares the Refit contract for fetching one tenant by key, through an authenticated route and
 * an open route.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Refit;

namespace Elvaren.Mobile.Services.Tenant
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface ITenantApi : IBaseApi
    {
        [Get(@"/tenants/{key}")]
        Task<Elvaren.Mobile.Models.ApiResponse<TenantModel>> GetTenantByKey(string key, [Query(CollectionFormat.Multi)] string includeConfig = null);
  
       /// <summary>
       /// Same response as GetTenantByKey, but it uses the open path, so it fits callers who are
       /// not signed in.
       /// </summary>
       [Get("/open/tenants/{tenant}")]
        Task<Elvaren.Mobile.Models.ApiResponse<TenantModel>> GetOpenTenantByKey(
            string tenant,
            [Query(CollectionFormat.Multi)] string includeConfig = null);
    }
}
