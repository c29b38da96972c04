// Stand-in for Realm (not served here): the members FenraLix calls. See README.md.
using System;
using System.Collections.Generic;

namespace Realms.Schema
{
    public class RealmSchema
    {
        private static readonly object Gate = new object();
        private static readonly HashSet<Type> DefaultTypes = new HashSet<Type>();

        /// <summary>
        /// Limits the classes a database may hold to these (and those added by later calls). While
        /// none are given, any RealmObject class may be stored.
        /// </summary>
        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
            lock (Gate)
            {
                foreach (var type in types)
                {
                    if (!typeof(RealmObject).IsAssignableFrom(type))
                    {
                        throw new ArgumentException($"{type.FullName} is not a RealmObject.", nameof(types));
                    }
                    DefaultTypes.Add(type);
                }
            }
        }

        internal static void CheckInSchema(Type type)
        {
            lock (Gate)
            {
                if (DefaultTypes.Count > 0 && !DefaultTypes.Contains(type))
                {
                    throw new ArgumentException($"The class {type.Name} is not in the limited set of classes for this realm");
                }
            }
        }
    }
}
