/*
 * Wraps Unity PlayerPrefs so that values are stored as Base64 text of DES-encrypted UTF-16
 * strings. Each setter turns its value into one string, encrypts it with encrypt and saves at
 * once. Each getter reads that string back through decrypt and parses it. A missing key, or any
 * failure in decoding or parsing, gives the caller's default. The "Normal" variants skip
 * encryption, so their entries must be read through those variants or through PlayerPrefs
 * directly.
 */
using System.IO;

using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using System.Collections.Generic;
using System.Globalization;

public class SPlayerPrefs : ScriptableObject 
{
    /// <summary>
    /// Fixed 8-byte key and IV shared by encrypt and decrypt; DES requires exactly 8 bytes for
    /// each. Changing either makes every value already stored undecryptable, so the getters would
    /// return their defaults.
    /// </summary>
    private static byte[] key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
    private static byte[] iv = { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 };

    #region Setters
    /// <summary>
    /// The key parameter only names the PlayerPrefs entry; encrypt uses the static key field. Every
    /// setter calls Save, so each single write also flushes prefs to disk.
    /// </summary>
    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, encrypt(value));
        Save();
    }
    
    /// <summary>
    /// Stores plain text, so GetString on this key fails in Base64 or DES decoding and returns its
    /// default; read it with PlayerPrefs.GetString instead.
    /// </summary>
    public static void SetNormalString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        Save();
    }


    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetString(key, encrypt(value.ToString()));
        Save();
        	
    }


    /// <summary>
    /// The invariant culture keeps the decimal point in step with GetFloat's parse, e.g. 1.5 is
    /// stored as "1.5" under any system locale.
    /// </summary>
    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetString(key, encrypt(value.ToString(CultureInfo.InvariantCulture)));
        Save();
    }

    /// <summary>
    /// bool.ToString gives "True" or "False", which bool.Parse in GetBool accepts.
    /// </summary>
    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetString(key, encrypt(value.ToString()));
        Save();
    }

    /// <summary>
    /// Joins the elements with commas before encrypting, e.g. {"a","b"} becomes "a,b". Elements
    /// must not contain commas, or they come back as extra entries. An empty array stores "", which
    /// GetStringArray returns as one empty element.
    /// </summary>
    public static void SetStringArray(string key, string[] value)
    {
        string arrayString = string.Empty;

        int counter = 0;
        for (int i = 0; i < value.Length; i++)
        {
            string str = value[i];
            arrayString += (counter == 0) ? str : "," + str;
            counter++;
        }
        PlayerPrefs.SetString(key, encrypt(arrayString));
        Save();
    }
    /// <summary>
    /// Same joining with ';' and no encryption; GetNormalStringArray is the matching reader.
    /// </summary>
    public static void SetNormalStringArray(string key, string[] value)
    {
        string arrayString = string.Empty;

        int counter = 0;
        for (int i = 0; i < value.Length; i++)
        {
            string str = value[i];
            arrayString += (counter == 0) ? str : ";" + str;
            counter++;
        }
        PlayerPrefs.SetString(key, (arrayString));
        Save();
    }

    /// <summary>
    /// [3,4] is stored as "3,4". An empty list stores "", which GetIntArray cannot parse as an int,
    /// so reading it returns the default instead.
    /// </summary>
    public static void SetIntArray(string key, List<int> value)
    {
        string arrayString = string.Empty;

        for (int i = 0; i < value.Count; i++)
        {
            arrayString += (i == 0) ? string.Empty + value[i] : "," + value[i];
        }
        PlayerPrefs.SetString(key, encrypt(arrayString));
        Save();
    }

    /// <summary>
    /// Inner lists are comma-joined and separated by '|', e.g. [[1,2],[],[3]] becomes "1,2||3". The
    /// empty middle segment reads back as an empty inner list.
    /// </summary>
    public static void SetListIntArray(string key, List<List<int>> value)
    {
        string arrayString = string.Empty;

        for (int i = 0; i < value.Count; i++)
        {
            arrayString += (i == 0) ? string.Empty : "|";
            for (int j = 0; j < value[i].Count; j++)
            {
                arrayString += (j == 0) ? string.Empty + value[i][j] : "," + value[i][j];
            }
        }
        PlayerPrefs.SetString(key, encrypt(arrayString));
        Save();

    }
    /// <summary>
    /// Parses the same '|' and ',' format from defaultValue when the key is missing or the stored
    /// value fails to decrypt or parse. An empty string at either level gives an empty list, not
    /// the single empty item that Split would return.
    /// </summary>
    public static List<List<int>> GetListIntArray(string key, string defaultValue)
    {
        if (!SPlayerPrefs.HasKey(key))
        {
            List<List<int>> def = new List<List<int>>();
            string[] defArr = ((defaultValue != string.Empty) ? defaultValue.Split('|') : new string[0]);
            for (int i = 0; i < defArr.Length; i++)
            {
                List<int> defArr2 = new List<int>();
                string[] valArr2 = ((defArr[i] != string.Empty) ? defArr[i].Split(',') : new string[0]);
                for (int j = 0; j < valArr2.Length; j++)
                {
                    defArr2.Add(int.Parse(valArr2[j]));
                }

                def.Add(defArr2);
            }
            return def;
        }
        else
        {
            try
            {
                string myData = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
                List<List<int>> value = new List<List<int>>();
                string[] valArr = ((myData != string.Empty) ? myData.Split('|') : new string[0]);
                for (int i = 0; i < valArr.Length; i++)
                {
                    List<int> valArr2 = new List<int>();
                    string[] valArr3 = ((valArr[i] != string.Empty) ? valArr[i].Split(',') : new string[0]);
                    for (int j = 0; j < valArr3.Length; j++)
                    {
                        valArr2.Add(int.Parse(valArr3[j]));
                    }

                    value.Add(valArr2);
                }
                return value;
            }
            catch
            {
                List<List<int>> def = new List<List<int>>();
                string[] defArr = ((defaultValue != string.Empty) ? defaultValue.Split('|') : new string[0]);
                for (int i = 0; i < defArr.Length; i++)
                {
                    List<int> defArr2 = new List<int>();
                    string[] valArr2 = ((defArr[i] != string.Empty) ? defArr[i].Split(',') : new string[0]);
                    for (int j = 0; j < valArr2.Length; j++)
                    {
                        defArr2.Add(int.Parse(valArr2[j]));
                    }

                    def.Add(defArr2);
                }
                return def;
            }
        }
    }
    #endregion
    #region Getters
    /// <summary>
    /// The typed getters below share this pattern. A missing key returns the default, and any
    /// exception from Base64 decoding, DES padding or parsing is caught and also returns the
    /// default.
    /// </summary>
    public static string GetString(string key, string defaultValue)
    {
        if (!HasKey(key))
            return defaultValue;

        try
        {
            string returnString = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
            return returnString;
        }
        catch
        {
            return defaultValue;
        }
    }
    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public static int GetInt(string key, int defaultValue)
    {
        if (!HasKey(key))
            return defaultValue;
        try
        {
            string returnString = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
            int value = int.Parse(returnString);
            return value;
        }
        catch
        {
            return defaultValue;
        }
      
    }
    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }
    public static float GetFloat(string key, float defaultValue)
    {
        if (!HasKey(key))
            return defaultValue;

        try
        {
            string returnString = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
            float value = float.Parse(returnString, CultureInfo.InvariantCulture);
            return value;
        }
        catch
        {
            return defaultValue;
        }
    }
    public static float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }
    public static bool GetBool(string key)
    {
        return SPlayerPrefs.GetBool(key,false);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        if (!HasKey(key))
            return defaultValue;
        try
        {
            string returnString = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
            bool value = bool.Parse(returnString);
            return value;
        }
        catch
        {
            return defaultValue;
        }
       
    }

    /// <summary>
    /// With the "0" default, a missing key gives the one-element array {"0"}.
    /// </summary>
    public static string[] GetStringArray(string key)
    {
        return SPlayerPrefs.GetStringArray(key, "0");
    }

    public static string[] GetStringArray(string key, string defaultValue)
    {
        if (!HasKey(key))
            return defaultValue.Split(',');

        try
        {
            string myData = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
            string[] value = myData.Split(',');

            return value;
        }
        catch
        {
            string[] def = defaultValue.Split(',');
            return def;
        }
    }
    public static string[] GetNormalStringArray(string key, string defaultValue)
    {
        if (!HasKey(key))
            return defaultValue.Split(';');

        try
        {
            string myData = PlayerPrefs.GetString(key);
            string[] value = myData.Split(';');

            return value;
        }
        catch
        {
            string[] def = defaultValue.Split(';');
            return def;
        }
    }

    /// <summary>
    /// defaultValue goes through int.Parse as well, so it must be a comma list of integers such as
    /// "0,0".
    /// </summary>
    public static List<int> GetIntArray(string key, string defaultValue)
    {
        if (!HasKey(key))
        {
            List<int> def = new List<int>();
            for (int i = 0; i < defaultValue.Split(',').Length; i++)
            {
                def.Add(int.Parse(defaultValue.Split(',')[i]));
            }

            return def;
        }
        else
        {
            try
            {
                string myData = SPlayerPrefs.decrypt(PlayerPrefs.GetString(key));
                List<int> value = new List<int>();

                for (int i = 0; i < myData.Split(',').Length; i++)
                {
                    value.Add(int.Parse(myData.Split(',')[i]));
                }


                return value;
            }
            catch
            {
                List<int> def = new List<int>();
                for (int i = 0; i < defaultValue.Split(',').Length; i++)
                {
                    def.Add(int.Parse(defaultValue.Split(',')[i]));
                }
                return def;
            }
        }
    }
    #endregion
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    /// <summary>
    /// Clears every PlayerPrefs entry, including ones not written through this class.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
    public static void Save()
    {
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Flushes pending prefs on quit and pause, in addition to the Save made by each setter.
    /// </summary>
    public void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }
    private void OnApplicationPause(bool pauseS)
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Turns the string into UTF-16 bytes and encrypts them with DES, whose defaults are CBC mode
    /// and PKCS7 padding, then Base64-encodes the result. For example, "5" is 2 bytes, padded to
    /// one 8-byte block, giving 12 Base64 characters.
    /// </summary>
    public static string encrypt(string s)
    {
        byte[] input = Encoding.Unicode.GetBytes(s);
        SymmetricAlgorithm crypt = DES.Create();
        ICryptoTransform encryptor = crypt.CreateEncryptor(key, iv);
        byte[] output = encryptor.TransformFinalBlock(input, 0, input.Length);
        return Convert.ToBase64String(output);
    }

    /// <summary>
    /// Reverses encrypt. Text that is not Base64, or whose padding is wrong after decryption,
    /// throws; the getters rely on that exception to fall back to defaults.
    /// </summary>
    public static string decrypt(string s)
    {
        byte[] input = Convert.FromBase64String(s);
        SymmetricAlgorithm crypt = DES.Create();
        ICryptoTransform decryptor = crypt.CreateDecryptor(key, iv);
        byte[] output = decryptor.TransformFinalBlock(input, 0, input.Length);
        return Encoding.Unicode.GetString(output);
    }
}
