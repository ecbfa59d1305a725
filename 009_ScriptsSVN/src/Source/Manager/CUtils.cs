/*
 * Shared helpers for frame timing, random strings and shuffling, a big-endian binary format on
 * streams, MD5 hashes, easing factors, and checks or parsing of e-mail and price text. The
 * WriteToStream overloads and the ReadFromStream methods form pairs: numbers go most significant
 * byte first and strings as a four-byte length followed by UTF-8 bytes. Because no type tags are
 * written, data must be read back in the order and with the types it was written. One shared
 * System.Random feeds both the string generator and Shuffle.
 */
global using EUVMode = CUtils.EUVMode;
global using EVertMode = CUtils.EVertMode;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

public static class CUtils
{
	public enum EaseType
	{
		EaseIn,
		EaseOut,
	}

	/// <summary>
	/// How a progress bar's texture follows its value: stretched over the filled part, cut at the fill level, or repeated.
	/// </summary>
	public enum EUVMode
	{
		STRETCH,
		CROP,
		REPEAT,

		/// <summary>
		/// The aliases carry the same values as the three modes, so a switch may list only STRETCH,
		/// CROP and REPEAT; a case for an alias beside its mode would be a duplicate label and fail
		/// to compile.
		/// </summary>
		Stretch = STRETCH,
		E_UV_MODE_FILL_X_SCALED = STRETCH,
		MODE_STRETCH = STRETCH,
		Clamp = CROP,
		FILL_TRUNCATE = CROP,
		Bottom = CROP,
		Repeat = REPEAT,
	}

	/// <summary>
	/// Where a progress bar's sprite sits vertically in its element.
	/// </summary>
	public enum EVertMode
	{
		BOTTOM,
		CENTER,
		TOP,

		/// <summary>
		/// As in EUVMode, the aliases reuse these three values, and most of them map to CENTER.
		/// </summary>
		Bottom = BOTTOM,
		MID_TO_BOT = BOTTOM,
		Center = CENTER,
		E_VERT_MODE_CENTERED_Y = CENTER,
		Normal = CENTER,
		MODE_STRETCH = CENTER,
		FILL_TRUNCATE = CENTER,
		Repeat = CENTER,
	}

	/// <summary>
	/// Created once with a time-based seed and shared by GetRandomAlphaNumericString and Shuffle.
	/// </summary>
	private static System.Random s_Random = new System.Random();

	public static float DeltaTime
	{
		get { return UnityEngine.Time.deltaTime; }
	}

	/// <summary>
	/// Unlike Time.deltaTime this ignores Time.timeScale, so it keeps running while the game is
	/// paused with a time scale of 0.
	/// </summary>
	public static float DeltaTimeUnaffected
	{
		get { return UnityEngine.Time.unscaledDeltaTime; }
	}

	public static float UpdateTimer()
	{
		return UnityEngine.Time.deltaTime;
	}

	public static string GetSystemStringPrefix(string _Name)
	{
		return _Name;
	}

	public static string GetRandomAlphaNumericString(int _Length)
	{
		// Each character is drawn on its own from these 62 letters and digits; a length of 0 gives
		// an empty string, and a negative one throws from the StringBuilder capacity.
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		StringBuilder result = new StringBuilder(_Length);
		for (int i = 0; i < _Length; i++)
		{
			result.Append(chars[s_Random.Next(chars.Length)]);
		}
		return result.ToString();
	}

	public static void Shuffle<T>(this System.Collections.Generic.IList<T> _List)
	{
		// Fisher–Yates: position i, counted down from the end, swaps with a random index from 0 to
		// i, which gives every ordering the same chance.
		for (int i = _List.Count - 1; i > 0; i--)
		{
			int j = s_Random.Next(i + 1);
			T tmp = _List[i];
			_List[i] = _List[j];
			_List[j] = tmp;
		}
	}

	public static byte[] ToBigEndianArray(int _Value)
	{
		return ToBigEndian(BitConverter.GetBytes(_Value));
	}

	public static byte[] ToBigEndianArray(uint _Value)
	{
		return ToBigEndian(BitConverter.GetBytes(_Value));
	}

	public static byte[] ToBigEndianArray(short _Value)
	{
		return ToBigEndian(BitConverter.GetBytes(_Value));
	}

	public static byte[] ToBigEndianArray(long _Value)
	{
		return ToBigEndian(BitConverter.GetBytes(_Value));
	}

	public static byte[] ToBigEndianArray(float _Value)
	{
		return ToBigEndian(BitConverter.GetBytes(_Value));
	}

	public static byte[] ToBigEndianArray(double _Value)
	{
		return ToBigEndian(BitConverter.GetBytes(_Value));
	}

	private static byte[] ToBigEndian(byte[] _Bytes)
	{
		// BitConverter hands out a fresh array, so it is reversed in place; on a big-endian host
		// the bytes are already in order. For example, the int 1 becomes 00 00 00 01.
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(_Bytes);
		}
		return _Bytes;
	}

	private static byte[] ReadBigEndian(Stream _Stream, int _Size)
	{
		return ToBigEndian(ReadBytes(_Stream, _Size));
	}

	private static byte[] ReadBytes(Stream _Stream, int _Size)
	{
		byte[] bytes = new byte[_Size];
		int read = 0;
		// Stream.Read may return fewer bytes than asked, so the read repeats until _Size bytes
		// arrive; a return of 0 means the stream ended early.
		while (read < _Size)
		{
			int count = _Stream.Read(bytes, read, _Size - read);
			if (count <= 0)
			{
				throw new EndOfStreamException();
			}
			read += count;
		}
		return bytes;
	}

	public static void WriteToStream(Stream _Stream, byte[] _Value, int _Offset, int _Count)
	{
		_Stream.Write(_Value, _Offset, _Count);
	}

	public static void WriteToStream(Stream _Stream, byte _Value)
	{
		_Stream.WriteByte(_Value);
	}

	public static void WriteToStream(Stream _Stream, bool _Value)
	{
		_Stream.WriteByte((byte)(_Value ? 1 : 0));
	}

	public static void WriteToStream(Stream _Stream, char _Value)
	{
		// A char is written as its 16-bit UTF-16 code unit, and ReadFromStreamChar casts it back.
		WriteToStream(_Stream, (short)_Value);
	}

	public static void WriteToStream(Stream _Stream, short _Value)
	{
		_Stream.Write(ToBigEndianArray(_Value), 0, 2);
	}

	public static void WriteToStream(Stream _Stream, int _Value)
	{
		_Stream.Write(ToBigEndianArray(_Value), 0, 4);
	}

	public static void WriteToStream(Stream _Stream, long _Value)
	{
		_Stream.Write(ToBigEndianArray(_Value), 0, 8);
	}

	public static void WriteToStream(Stream _Stream, float _Value)
	{
		_Stream.Write(ToBigEndianArray(_Value), 0, 4);
	}

	public static void WriteToStream(Stream _Stream, double _Value)
	{
		_Stream.Write(ToBigEndianArray(_Value), 0, 8);
	}

	public static void WriteToStream(Stream _Stream, string _Value)
	{
		// A null string is written as an empty one and reads back as "". The prefix counts UTF-8
		// bytes, not characters, so "hé" gets a length of 3.
		byte[] bytes = Encoding.UTF8.GetBytes(_Value ?? string.Empty);
		WriteToStream(_Stream, bytes.Length);
		_Stream.Write(bytes, 0, bytes.Length);
	}

	public static byte ReadFromStreamByte(Stream _Stream)
	{
		return ReadBytes(_Stream, 1)[0];
	}

	public static bool ReadFromStreamBool(Stream _Stream)
	{
		return ReadFromStreamByte(_Stream) != 0;
	}

	public static char ReadFromStreamChar(Stream _Stream)
	{
		return (char)ReadFromStreamShort(_Stream);
	}

	public static short ReadFromStreamShort(Stream _Stream)
	{
		return BitConverter.ToInt16(ReadBigEndian(_Stream, 2), 0);
	}

	public static int ReadFromStreamInt(Stream _Stream)
	{
		return BitConverter.ToInt32(ReadBigEndian(_Stream, 4), 0);
	}

	public static long ReadFromStreamLong(Stream _Stream)
	{
		return BitConverter.ToInt64(ReadBigEndian(_Stream, 8), 0);
	}

	public static float ReadFromStreamFloat(Stream _Stream)
	{
		return BitConverter.ToSingle(ReadBigEndian(_Stream, 4), 0);
	}

	public static double ReadFromStreamDouble(Stream _Stream)
	{
		return BitConverter.ToDouble(ReadBigEndian(_Stream, 8), 0);
	}

	public static string ReadFromStreamString(Stream _Stream)
	{
		// The four-byte length is read first and decides how many bytes form the string.
		return Encoding.UTF8.GetString(ReadBytes(_Stream, ReadFromStreamInt(_Stream)));
	}

	public static byte[] MD5Sum(byte[] _Data)
	{
		using (MD5 md5 = MD5.Create())
		{
			return md5.ComputeHash(_Data);
		}
	}

	public static string MD5Sum(string _Text)
	{
		StringBuilder result = new StringBuilder();
		foreach (byte b in MD5Sum(Encoding.UTF8.GetBytes(_Text)))
		{
			result.Append(b.ToString("x2"));
		}
		return result.ToString();
	}

	public static float Clamp(float _Value, float _Min, float _Max)
	{
		// _Min is tested first, so if _Min is above _Max, a value below _Min gives _Min and any
		// other value gives _Max.
		return _Value < _Min ? _Min : (_Value > _Max ? _Max : _Value);
	}

	public static float GetEaseFactor(EaseType _Type, float _Value, float _Start, float _End)
	{
		return GetEaseFactor(_Type, _Value, _Start, _End, 0.01f);
	}

	/// <summary>
	/// Speed factor (_Min to 1) of a movement easing in or out over the range _Start to _End of _Value:
	/// easing in it is _Min at _End and 1 at _Start, easing out it is _Min at _Start and 1 at _End.
	/// </summary>
	public static float GetEaseFactor(EaseType _Type, float _Value, float _Start, float _End, float _Min)
	{
		// t is the clamped share of the range already covered. With _Value 5, _Start 0 and _End
		// 10, t is 0.5, and both curves give 0.75. If _Start equals _End, t is 0.
		float t = _End != _Start ? Clamp((_Value - _Start) / (_End - _Start), 0.0f, 1.0f) : 0.0f;
		float factor = _Type == EaseType.EaseIn ? 1.0f - t * t : t * (2.0f - t);
		return factor < _Min ? _Min : factor;
	}

	public static bool IsValidEmail(string _Email)
	{
		return _Email != null && Regex.IsMatch(_Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}

	/// <summary>
	/// Reads the number of a formatted price ("4,99 €", "$1,299.00"): the last '.' or ',' followed by one or two digits
	/// is the decimal separator, other separators group thousands.
	/// </summary>
	public static double DoubleFromString(string _Text)
	{
		string number = Regex.Replace(_Text ?? string.Empty, @"[^0-9.,]", string.Empty);
		// "$1,299.00" is first cut to "1,299.00". Here ".00" is the decimal part and "1,299"
		// becomes "1299", giving 1299. "4,99 €" gives 4.99. "1.299" has three digits after its
		// dot, so it is read as 1299.
		Match decimals = Regex.Match(number, @"[.,](\d{1,2})$");
		string whole = decimals.Success ? number.Substring(0, decimals.Index) : number;
		whole = Regex.Replace(whole, @"[.,]", string.Empty);
		// If no digits remain, as with null or "", double.Parse throws a FormatException.
		return double.Parse(whole + (decimals.Success ? "." + decimals.Groups[1].Value : string.Empty), CultureInfo.InvariantCulture);
	}
}
