using SQLite;

namespace A
{
    /// <summary>
    /// Cache preferences of one box, stored in [CacheStore] and keyed by the box MAC, so there is
    /// at most one row per box (AF.T reads it, AF.U replaces it).
    /// </summary>
    [Table("CacheStore")]
    internal sealed class CF
    {
        [PrimaryKey]
        public string BoxMac { get; set; }
    }
}
