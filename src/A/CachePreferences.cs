using SQLite;

namespace A
{
    /// <summary>
    /// Cache preferences of one box, stored in [CacheStore] and keyed by the box MAC, so there is
    /// at most one row per box (LocalStorage.GetCachePreferences reads it,
    /// LocalStorage.SetCachePreferences replaces it).
    /// </summary>
    [Table("CacheStore")]
    internal sealed class CachePreferences
    {
        [PrimaryKey]
        public string BoxMac { get; set; }
    }
}
