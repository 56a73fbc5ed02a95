/*
 * Static helpers that turn loosely formatted text into numbers and vectors, and that check an MD5
 * signature carried inside a text block. The number parsers scan one character at a time and keep
 * only digits, the first minus sign and, for floats, the first decimal separator; everything else
 * is skipped. VerifySignature builds its digest through Md5Sum and returns it only when it equals
 * the hash found in the text.
 */
using UnityEngine;
using System.Security.Cryptography;	// In C# cryptography lives here!
using System.Text;	// And some encoding routines here.
using System;

public class StringExt : MonoBehaviour
{
	// converts a string to a long, autoadjusting the sign (negative), while ignoring illegal characters
	public static long ToLong(string value)
	{
		long result = 0;
		// Sign stays 0 until a minus or a digit is seen, so input with no digits returns 0. A
		// minus after the first digit is ignored: "a-12b3" gives -123, but "12-3" gives 123.
		long sign = 0;
		
		for(int i=0; i<value.Length; i++)
		{
			char ch = value[i];
			if (ch == '-' && sign == 0) sign = -1;
			else
			if (ch >= '0' && ch <= '9') 
			{
				result = 10 * result + (ch - '0');				
				if (sign == 0) sign = 1;
			}
		}		
		return result * sign;
	}
	

	// converts a string to an integer, autoadjusting the sign (negative), while ignoring illegal characters
	public static int ToInt(string value)
	{
		int result = 0;
		int sign = 0;
		
		for(int i=0; i<value.Length; i++)
		{
			char ch = value[i];
			if (ch == '-' && sign == 0) sign = -1;
			else
			if (ch >= '0' && ch <= '9') 
			{
				result = 10 * result + (ch - '0');				
				if (sign == 0) sign = 1;
			}
		}		
		return result * sign;
	}

	public static byte ToByte(string value) 
	{
		// The int is cast straight to byte, so only its low 8 bits survive; for example "300"
		// becomes 44.
		return (byte)ToInt(value);
	}

	// converts a string to float, making sure += considered ints and '-' sign respected, while ignoring illegal characters
	public static float ToFloat(string value)
	{
		int fracCount = 0;
		float result = 0;
		int sign = 0;
	    
		for(int i=0; i<value.Length; i++)
		{
			var ch = value[i];
			if (ch == '-' && sign == 0) sign = -1;
			else
			if (ch == '.' || ch == ',')
			{
				// Only the first '.' or ',' starts the fraction; later separators are skipped
				// because fracCount is already above zero. Example "3,25": the 3 is read, then
				// 2/10 and 5/100 are added, giving 3.25.
				if (fracCount == 0) fracCount = 10;
			}			
			else
			if (ch >= '0' && ch <= '9') 
			{
				if (fracCount > 0)
				{
					result += (ch - '0')/(float)fracCount;
					fracCount *= 10;
					
				}
				else result = 10 * result + (ch - '0');				

				if (sign == 0) sign = 1;
			}
		}
		return result * sign;
	}


	public static Vector2 ToVector2(string value)
	{
		Vector2 v = Vector2.zero;
		// Splits on commas, so a component written with a comma decimal loses its fraction:
		// "1.5,2" gives (1.5, 2), but "1,5,2" gives (1, 5).
		var s = value.Split(',');
		if (s.Length > 0) v.x = ToFloat(s[0]);
		if (s.Length > 1) v.y = ToFloat(s[1]);
		return v;
	}

	public static string VerifySignature(string text)
	{
		if (string.IsNullOrEmpty(text)) return null;

		string TIMESTAMP = "timestamp";
		string SALT = "SIGNATURE_SALT_PLACEHOLDER";
		
		string data = string.Empty;
		string hash = null;
		
		// Data lines are appended untrimmed and with no separator, and lines starting with '#' are
		// skipped. The hash is the second space- or tab-separated token of a line beginning with
		// "timestamp"; if there are several such lines, the last one wins.
		string[] lines = text.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			var line = lines[i].Trim();
			
			if (line.StartsWith(TIMESTAMP))
			{
				var parsed = line.Split(new string[] { "\t", " " }, StringSplitOptions.RemoveEmptyEntries);
				if (parsed.Length > 1) hash = parsed[1];
			}
			else
			if (!line.StartsWith("#")) data += lines[i];
		}	

		// There is no signature
		if (hash == null) return null;

		// The salt wraps the joined data on both sides before hashing, and the comparison that
		// follows is case-sensitive against Md5Sum's lowercase hex.
		data = SALT + data + SALT;

		var encrypted = Md5Sum(data);
		
		if (hash == encrypted) return encrypted;

		return null;
	}
		
	static public string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		string hashString = string.Empty;
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so a 16-byte digest yields 32
			// characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}
}
