// Stand-in for Realm (not served here): the members FenraLix calls. See README.md.
using Newtonsoft.Json;

namespace Realms
{
    /// <summary>
    /// Base of stored classes: their public read/write properties are what is kept.
    /// </summary>
    public class RealmObject
    {
        [JsonIgnore]
        internal RealmStore Store { get; set; }

        [JsonIgnore]
        internal bool Removed { get; set; }

        /// <summary>
        /// False once the object has been removed (RemoveAll, DeleteRealm).
        /// </summary>
        [JsonIgnore]
        public bool IsValid => !Removed;
    }
}
