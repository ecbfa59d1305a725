/*
 * Base64 helpers that pass straight to System.Convert. The String-suffixed names are aliases, and
 * decoding throws FormatException on malformed text.
 */
using System;

public static class DralaviaConvert
{
	public static string ToBase64(byte[] _Data)
	{
		return Convert.ToBase64String(_Data);
	}

	public static byte[] FromBase64(string _Text)
	{
		return Convert.FromBase64String(_Text);
	}

	public static string ToBase64String(byte[] _Data)
	{
		return ToBase64(_Data);
	}

	public static byte[] FromBase64String(string _Text)
	{
		return FromBase64(_Text);
	}
}
