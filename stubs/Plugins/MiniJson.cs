// Stand-in for Prime31's MiniJSON helpers (MiniJsonExtensions): JSON text to Hashtable/ArrayList, numbers as double.
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string _Json)
	{
		// Invalid JSON throws a JsonException in this stub, unlike Prime31's MiniJSON, which
		// returns null.
		using (JsonDocument doc = JsonDocument.Parse(_Json)) return ToObject(doc.RootElement) as Hashtable;
	}

	static object ToObject(JsonElement _E)
	{
		switch (_E.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in _E.EnumerateObject()) h[p.Name] = ToObject(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList a = new ArrayList();
				foreach (JsonElement x in _E.EnumerateArray()) a.Add(ToObject(x));
				return a;
			case JsonValueKind.String: return _E.GetString();
			case JsonValueKind.Number: return _E.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
