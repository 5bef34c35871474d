using System;
using System.Linq;
using System.Threading.Tasks;
using MonkeyCache;

namespace Elvaren.Mobile.Services.Base
{
    /// <summary>
    /// Where and how long a result is cached. Entries of a group can be removed together.
    /// </summary>
    public class CacheOptions
    {
        public static readonly TimeSpan DefaultExpiresIn = TimeSpan.FromMinutes(10);

        public CacheOptions(string key, TimeSpan? expiresIn) : this(key, null, expiresIn)
        {
        }

        public CacheOptions(string key, string group, TimeSpan? expiresIn = null)
        {
            Key = key;
            Group = group;
            ExpiresIn = expiresIn ?? DefaultExpiresIn;
        }

        public string Key { get; }
        public string Group { get; }
        public TimeSpan ExpiresIn { get; }

        public string BarrelKey => Group == null ? Key : $"{Group}/{Key}";
    }

    public interface ICacheService
    {
        void Add<T>(CacheOptions options, T data);
        bool TryGet<T>(CacheOptions options, out T data);

        /// <summary>
        /// Removes the entry with this key, or every entry of the group of this name.
        /// </summary>
        Task RemoveAsync(string key);

        /// <summary>
        /// Removes every grouped entry, and the ungrouped ones (tenant, element types) too when
        /// includeSettings is set.
        /// </summary>
        void RemoveAll(bool includeSettings);
    }

    public class CacheService : ICacheService
    {
        private readonly IBarrel _barrel;

        public CacheService(IBarrel barrel)
        {
            _barrel = barrel;
        }

        public void Add<T>(CacheOptions options, T data)
        {
            _barrel.Add(options.BarrelKey, data, options.ExpiresIn);
        }

        public bool TryGet<T>(CacheOptions options, out T data)
        {
            data = default;
            if (_barrel.IsExpired(options.BarrelKey))
            {
                return false;
            }

            data = _barrel.Get<T>(options.BarrelKey);
            return data != null;
        }

        public Task RemoveAsync(string key)
        {
            return Task.Run(() => _barrel.Empty(_barrel.GetKeys().Where(k => k == key || k.StartsWith(key + "/")).ToArray()));
        }

        public void RemoveAll(bool includeSettings)
        {
            _barrel.Empty(_barrel.GetKeys().Where(k => includeSettings || k.Contains('/')).ToArray());
        }
    }
}
