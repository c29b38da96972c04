/*
 * A Realm-persisted row holding a key and JSON text, with a new GUID string as its default Id and
 * a deserializing helper.
 */
using System;
using Newtonsoft.Json;
using Realms;

namespace FenraLix.Persistence
{
	public class DataItem : RealmObject
	{
        public string Id { get; set; } = Guid.NewGuid().ToString();

		public string Key { get; set; }

		public string JsonData { get; set; }

		public T GetDeserialied<T>()
		{
			var res = JsonConvert.DeserializeObject<T>(JsonData);
			return res;
		}
	}
}
