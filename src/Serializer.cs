using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Turns the save data into a string and back: every public field, including DateTime, double,
/// arrays, enums (as numbers), SecuredInt and the SL_ structs.
/// </summary>
public static class Serializer
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions {
		IncludeFields = true,
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
	};

	public static string SerializeObject<T>(T obj)
	{
		return JsonSerializer.Serialize(obj, options);
	}

	public static T DeserializeObject<T>(string data)
	{
		return JsonSerializer.Deserialize<T>(data, options);
	}
}
