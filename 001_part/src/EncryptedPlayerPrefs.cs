using UnityEngine;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// PlayerPrefs whose values carry a check: each value is stored beside a hash made from its name,
/// the value and one of the keys, and a value whose check fails reads as its type's default.
/// </summary>
public static class EncryptedPlayerPrefs
{
	public static string[] keys;

	private static string CheckName(string key)
	{
		return key + ".check";
	}

	private static string Check(string key, string value)
	{
		string secret = keys[key.Length % keys.Length];
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key + "=" + value + secret)));
	}

	private static void Set(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(CheckName(key), Check(key, value));
	}

	/// <summary>
	/// The stored text, or null when it is missing or its check fails.
	/// </summary>
	private static string Get(string key)
	{
		string value = PlayerPrefs.GetString(key);
		return PlayerPrefs.GetString(CheckName(key)) == Check(key, value) ? value : null;
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(CheckName(key));
	}

	public static void SetInt(string key, int value)
	{
		Set(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static int GetInt(string key)
	{
		int value;
		int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static void SetFloat(string key, float value)
	{
		Set(key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string key)
	{
		float value;
		float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static void SetString(string key, string value)
	{
		Set(key, value);
	}

	public static string GetString(string key)
	{
		return Get(key) ?? "";
	}
}
