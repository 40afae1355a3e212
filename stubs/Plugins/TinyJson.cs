// Stand-in for the Tiny.Json plugin (JSON encoding of the game's data): hands on to Newtonsoft.Json,
// reading and writing properties with private setters as well.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Tiny {
	public static class Json {
		class PrivateSetterResolver : DefaultContractResolver {
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
				var property = base.CreateProperty(member, memberSerialization);
				if (!property.Writable && member is PropertyInfo info && info.GetSetMethod(true) != null) property.Writable = true;
				return property;
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PrivateSetterResolver() };

		public static string Encode(object value) { return JsonConvert.SerializeObject(value, settings); }
		public static T Decode<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
	}
}
