using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Boomlagoon.JSON;

/// <summary>
/// Turns requests into POSTs to the game server and replies back into objects. A request body is
/// its own JSON (the "_t" tagged form of Serialize); a request sent with an array carries the
/// array's items under "items". Relative request urls are joined to GlobalSetup.LobbyServerAddress.
/// A reply tagged "_t":"Error" is thrown as <see cref="Error"/>; a reply that never arrived decodes
/// as null.
/// </summary>
public static class WWWRequestEncoder
{
	public static WWWRequest EncodeRequestWWWPost(Request request)
	{
		if (request == null) return null;
		return Post(request, request.Serialize());
	}

	public static WWWRequest EncodeRequestWWWPostArray(Request request, List<AbstractRequest> list)
	{
		if (request == null) return null;
		JsonObject body = JsonObject.Parse(request.Serialize());
		JSONArray items = new JSONArray();
		if (list != null)
		{
			foreach (AbstractRequest item in list)
			{
				if (item != null) items.Add(JsonObject.Parse(item.Serialize()));
				else items.Add(new JSONValue((JsonObject)null));
			}
		}
		body.Add("items", items);
		return Post(request, body.ToString());
	}

	private static WWWRequest Post(Request request, string body)
	{
		string url = GetAddress(request.url);
		HTTP.Request http = new HTTP.Request("post", url, Encoding.UTF8.GetBytes(body));
		http.SetHeader("Content-Type", "application/json; charset=utf-8");
		if (request.additionalHeaders != null)
		{
			foreach (KeyValuePair<string, string> header in request.additionalHeaders)
			{
				http.SetHeader(header.Key, header.Value);
			}
		}
		return new WWWRequest(http, url);
	}

	internal static string GetAddress(string url)
	{
		if (url.StartsWith("http://") || url.StartsWith("https://")) return url;
		string root = GlobalSetup.LobbyServerAddress ?? string.Empty;
		if (root.Length > 0 && !root.EndsWith("/")) root += "/";
		return root + url.TrimStart('/');
	}

	/// <summary>
	/// Null when the request failed on the way or the reply is empty.
	/// </summary>
	public static T DecodeResponse<T>(WWWRequest request) where T : class
	{
		string text = GetResponseText(request);
		if (text == null) return null;
		JsonObject json = JsonObject.Parse(text);
		if (json == null) throw new Error("BadResponse", text);
		return Decode<T>(json);
	}

	/// <summary>
	/// An empty list when the request failed on the way or the reply is empty.
	/// </summary>
	public static List<T> DecodeResponseArray<T>(WWWRequest request) where T : class
	{
		List<T> result = new List<T>();
		string text = GetResponseText(request);
		if (text == null) return result;
		if (text.TrimStart().StartsWith("{"))
		{
			// Only an error comes as an object where an array is expected.
			JsonObject error = JsonObject.Parse(text);
			if (error != null && error.GetString("_t") == "Error") throw Error.DeserializeJson(error);
			throw new Error("BadResponse", text);
		}
		JsonObject holder = JsonObject.Parse("{\"items\":" + text + "}");
		JSONArray items = holder == null ? null : holder.GetArray("items");
		if (items == null) throw new Error("BadResponse", text);
		foreach (JSONValue item in items)
		{
			result.Add(item.Obj == null ? null : Decode<T>(item.Obj));
		}
		return result;
	}

	private static string GetResponseText(WWWRequest request)
	{
		if (request == null || request.www == null || request.www.exception != null) return null;
		string text = request.www.ResponseText();
		return string.IsNullOrEmpty(text) ? null : text;
	}

	/// <summary>
	/// Types with their own DeserializeJson go through AutoJsonDecoder by their "_t" tag (or their
	/// own name when the reply has none); plain reply holders are filled field by field.
	/// </summary>
	private static T Decode<T>(JsonObject json) where T : class
	{
		string typeHint = json.GetString("_t");
		if (typeHint == "Error") throw Error.DeserializeJson(json);
		if (typeof(T).GetMethod("DeserializeJson", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(JsonObject) }, null) == null)
		{
			return (T)FillFields(typeof(T), json);
		}
		object result = AutoJsonDecoder.DeserializeJson(json, string.IsNullOrEmpty(typeHint) ? typeof(T).Name : typeHint);
		if (result != null && !(result is T))
		{
			throw new Error("UnexpectedResponse", typeHint + " instead of " + typeof(T).Name);
		}
		return (T)result;
	}

	private static object FillFields(Type type, JsonObject json)
	{
		object result = Activator.CreateInstance(type, true);
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = ReadValue(field.FieldType, json, field.Name);
			if (value != null) field.SetValue(result, value);
		}
		return result;
	}

	private static object ReadValue(Type type, JsonObject json, string key)
	{
		if (type == typeof(string)) return json.GetString(key);
		if (type == typeof(bool)) return json.GetBoolean(key);
		if (type.IsEnum)
		{
			string name = json.GetString(key);
			if (string.IsNullOrEmpty(name)) return null;
			try
			{
				return Enum.Parse(type, name, true);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
		if (type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double))
		{
			double number = json.GetNumber(key);
			if (double.IsNaN(number)) return null;
			return Convert.ChangeType(number, type);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			JSONArray array = json.GetArray(key);
			if (array == null) return null;
			Type itemType = type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(type);
			foreach (JSONValue item in array)
			{
				if (itemType == typeof(string)) list.Add(item.Str);
				else list.Add(item.Obj == null ? null : FillFields(itemType, item.Obj));
			}
			return list;
		}
		if (type.IsClass)
		{
			JsonObject child = json.GetObject(key);
			return child == null ? null : FillFields(type, child);
		}
		return null;
	}
}
