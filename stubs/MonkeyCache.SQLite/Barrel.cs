// Stand-in for MonkeyCache (IBarrel) and MonkeyCache.SQLite (Barrel): entries are kept as JSON with an expiry
// in a SQLite file, <ELVAREN_DATA or ~/.elvaren>/<Barrel.ApplicationId>/Barrel.sqlite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SQLite;

namespace MonkeyCache
{
    /// <summary>
    /// Declares only part of MonkeyCache's IBarrel, which also has Exists, GetETag and
    /// GetExpiration and takes an optional eTag in Add.
    /// </summary>
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);
        T Get<T>(string key);
        bool IsExpired(string key);
        IEnumerable<string> GetKeys();
        void Empty(params string[] key);
        void EmptyAll();
        void EmptyExpired();
    }
}

namespace MonkeyCache.SQLite
{
    public class Barrel : IBarrel
    {
        private static readonly Lazy<Barrel> _current = new Lazy<Barrel>(() => new Barrel(DefaultPath()));
        private readonly SQLiteConnection _db;
        private readonly object _lock = new object();

        public static string ApplicationId { get; set; } = "Barrel";

        public static IBarrel Current => _current.Value;

        private Barrel(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            _db = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            _db.CreateTable<Banana>();
        }

        private static string DefaultPath() => Path.Combine(DataFolder.FromEnvironment(), ApplicationId, "Barrel.sqlite");

        /// <summary>
        /// Stores any key as given, a null or blank one included, whereas MonkeyCache's Barrel
        /// throws ArgumentException for such a key.
        /// </summary>
        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var banana = new Banana
            {
                Id = key,
                Contents = JsonConvert.SerializeObject(data),
                ExpirationDate = DateTime.UtcNow.Add(expireIn)
            };
            lock (_lock)
            {
                _db.InsertOrReplace(banana);
            }
        }

        public T Get<T>(string key)
        {
            Banana banana;
            lock (_lock)
            {
                banana = _db.Find<Banana>(key);
            }

            return banana == null ? default : JsonConvert.DeserializeObject<T>(banana.Contents);
        }

        public bool IsExpired(string key)
        {
            lock (_lock)
            {
                var banana = _db.Find<Banana>(key);
                return banana == null || banana.ExpirationDate < DateTime.UtcNow;
            }
        }

        public IEnumerable<string> GetKeys()
        {
            lock (_lock)
            {
                return _db.Table<Banana>().Select(b => b.Id).ToList();
            }
        }

        public void Empty(params string[] key)
        {
            lock (_lock)
            {
                foreach (var k in key)
                {
                    _db.Delete<Banana>(k);
                }
            }
        }

        public void EmptyAll()
        {
            lock (_lock)
            {
                _db.DeleteAll<Banana>();
            }
        }

        public void EmptyExpired()
        {
            lock (_lock)
            {
                _db.Execute("DELETE FROM Banana WHERE ExpirationDate < ?", DateTime.UtcNow.Ticks);
            }
        }

        public class Banana
        {
            [PrimaryKey]
            public string Id { get; set; }
            public string Contents { get; set; }
            public DateTime ExpirationDate { get; set; }
        }
    }
}
