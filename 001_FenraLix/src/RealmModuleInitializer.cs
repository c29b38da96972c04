/*
 * Adds DataItem to Realm's default schema, which is used when a configuration lists no object
 * types.
 */
using System;
using Realms.Schema;

internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        var types = new Type[]
        {
            typeof(global::FenraLix.Persistence.DataItem)
        };
        RealmSchema.AddDefaultTypes(types);
    }
}
