/*
 * Holds one player's profile, coins, experience and login credentials, and converts them to and
 * from a MemoryStream. Profile data goes through ReadFromStream and WriteToStream, which must keep
 * the same field order. Credentials travel separately. WriteAccountInfoToStream encrypts them, but
 * only while m_AccountInfoDirty is set, and then clears the flag. The account setters, the
 * constructor and setStartMoney raise that flag. ReadAccountInfoFromStream clears it, then raises
 * it again when the stored data was not encrypted or still decrypts with the legacy key, so the
 * next write re-encrypts it with the current key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public class CCCBasePlayer
{
    public String Name
    {
        get
        {
            return m_Name;
        }

        // Every assignment is logged, including the one the constructor makes.
        set
        {
            m_Name = value;
            CDralaviaDebug.Log("Name: " + Convert.ToString(value));
        }
    }

    public String TempAccountName
    {
        get
        {
            return m_TempAccountName;
        }

        set
        {
            // Comparing before assigning means that setting the same value again does not force
            // the account data to be rewritten; Password, Email and LoginMethod follow the same
            // rule.
            if (value != m_TempAccountName)
            {
                m_AccountInfoDirty = true;
            }
            m_TempAccountName = value;
        }
    }

    public String Password
    {
        get
        {
            return m_Password;
        }

        set
        {
            if (value != m_Password)
            {
                m_AccountInfoDirty = true;
            }
            m_Password = value;
        }
    }

    public String Email
    {
        get
        {
            return m_Email;
        }

        set
        {
            if(value != m_Email)
            {
                m_AccountInfoDirty = true;
            }
            m_Email = value;
        }
    }
 
    public CCELoginMethod LoginMethod
    {
        get 
        {
            return m_LoginMethod;
        }
        set 
        {
            if (value != m_LoginMethod)
            {
                m_AccountInfoDirty = true;
            }
            m_LoginMethod = value;
        }
    }

    public int XpNeededThisLevel
    {
        get
        {
            return m_Xp.XpNeededThisLevel;
        }
    }

    public int XpThisLevel
    {
        get
        {
            return m_Xp.XpThisLevel;
        }
    }

    /// <summary>
    /// Cached total where -1 means not yet computed. The first read fetches it from m_Xp and later
    /// reads reuse it until CheckLevelUp or the constructor resets it to -1, or ReadFromStream
    /// overwrites it.
    /// </summary>
    public int XpTotalNeededNextLevel
    {
        get
        {
            if (m_XpTotalNeededNextLevel < 0)
            {
                m_XpTotalNeededNextLevel = m_Xp.XpTotalNeededNextLevel;
            }
            return m_XpTotalNeededNextLevel;
        }
    }

    public int Xp
    {
        get
        {
            return m_Xp.Xp;
        }

        set
        {
            m_Xp.Xp = value;
        }
    }

    public int Level
    {
        get
        {
            return m_Xp.Level;
        }
    }

    public float XpPercentageThisLevel
    {
        get
        {
            return m_Xp.PercentLevelDone;
        }
    }

    public int NumAllowedComponents
    {
        get
        {
            return CalcNumAllowedElements(Level);
        }
    }

    /// <summary>
    /// Stored in a CProtectedUInt. The getter casts the unsigned value to int and the setter casts
    /// back, so under unchecked arithmetic a negative assignment is reinterpreted as a large
    /// unsigned value.
    /// </summary>
    public int IngameCoins
    {
        get
        {
            return (int)m_ingameCoins.getValue();
        }

        set
        {
            m_ingameCoins.changeValue((uint)value);
        }
    }

    public uint PremiumCoins
    {
        get
        {
            return m_premiumCoins.getValue();
        }

        set
        {
            m_premiumCoins.changeValue(value);
        }
    }

    public int Id;
    private String m_Name;
    private String m_TempAccountName;
    private String m_Password;
    private String m_Email;
    public String AppleId;
    public String GoogleId;
    public Int64 FacebookId;
    private CCELoginMethod m_LoginMethod;
    public String Country;
    public DateTime DateRegistered;
    public DateTime DateLastlogin;
    public Faction Faction;
    public int Honour;
    public int NumCastleSlots;
    public float NumPremiumAmmo;
    public int NumPremiumFireOption;
    public long EnergyLastRaiseTime;
    public float EnergyTimePerUnit;
    public bool SyncFacebookId;

    /// <summary>
    /// Stays null until ReadFromStream finds a positive count; WriteToStream treats null and empty
    /// the same way.
    /// </summary>
    public List<CCCBoTProcess> BoTProcesses;

    /// <summary>
    /// Owns the level and percentage calculations; Xp, Level, XpThisLevel and XpPercentageThisLevel
    /// only forward to it.
    /// </summary>
    CCCPlayerLevelInfo m_Xp = new CCCPlayerLevelInfo();
    int m_XpTotalNeededNextLevel = -1;

    CProtectedUInt m_ingameCoins;
    CProtectedUInt m_premiumCoins;
    public int FirstLogin;

    /// <summary>
    /// Name, the account strings and LoginMethod are assigned through their properties, so their
    /// setters run here. The flag is set again at the end so a new player's account data is marked
    /// for writing.
    /// </summary>
    public CCCBasePlayer()
    {
        Id = 0;
        Name = String.Empty;
        TempAccountName = String.Empty;
        Password = String.Empty;
        Email = String.Empty;
        Country = String.Empty;
        m_ingameCoins = new CProtectedUInt();
        m_ingameCoins.setValue(0);
        m_premiumCoins = new CProtectedUInt();
        m_premiumCoins.setValue(0);
        Xp = 0;
        Honour = 10;
        NumCastleSlots = 3;
        GoogleId = string.Empty;
        AppleId = string.Empty;
        FacebookId = 0;
        NumPremiumAmmo = 0;
        NumPremiumFireOption = 0;
        LoginMethod = CCELoginMethod.TEMP_ACCOUNT;
        m_XpTotalNeededNextLevel = -1;
        EnergyLastRaiseTime = 0;
        EnergyTimePerUnit = 0;
        BoTProcesses = null;

        m_AccountInfoDirty = true;
    }

    /// <summary>
    /// Overwrites both coin balances, premium ammo and honour with the configured start values, and
    /// marks the account data for writing.
    /// </summary>
    public void setStartMoney()
    {
        m_ingameCoins.setValue((uint)CCCBaseConfiguration.Instance.StartMoneyIngame);
        m_premiumCoins.setValue((uint)CCCBaseConfiguration.Instance.StartMoneyPremium);
        NumPremiumAmmo = CCCBaseConfiguration.Instance.StartAmmoCoins;
        Honour = CCCBaseConfiguration.Instance.HonourStart;
        m_AccountInfoDirty = true;
    }

    /// <summary>
    /// Fields are read in exactly the order WriteToStream writes them; changing one side without
    /// the other shifts every later field.
    /// </summary>
    public void ReadFromStream(MemoryStream ms)
    {
        Id = CUtils.ReadFromStreamInt(ms);
        Name = CUtils.ReadFromStreamString(ms);
        Country = CUtils.ReadFromStreamString(ms);
        m_ingameCoins.setValue((uint)CUtils.ReadFromStreamInt(ms));
        m_premiumCoins.setValue((uint)CUtils.ReadFromStreamInt(ms));
        Xp = CUtils.ReadFromStreamInt(ms);
        // Overwrites the cached next-level total with the stored value instead of recomputing it
        // from Xp.
        m_XpTotalNeededNextLevel = CUtils.ReadFromStreamInt(ms);
        CDralaviaDebug.LogWarning("CCCBasePlayer.ReadFromStream Xp: " + Xp + " Total needed for next level: " + m_XpTotalNeededNextLevel);
        Honour = CUtils.ReadFromStreamInt(ms);
        NumCastleSlots = CUtils.ReadFromStreamInt(ms);
        GoogleId = CUtils.ReadFromStreamString(ms);
        AppleId = CUtils.ReadFromStreamString(ms);
        FacebookId = CUtils.ReadFromStreamLong(ms);
        NumPremiumAmmo = CUtils.ReadFromStreamFloat(ms);
        NumPremiumFireOption = CUtils.ReadFromStreamInt(ms);
        EnergyLastRaiseTime = CUtils.ReadFromStreamLong(ms);
        EnergyTimePerUnit = CUtils.ReadFromStreamFloat(ms);

        // Any exception in the trailing BoT section is logged and swallowed. The fields read above
        // are kept, and BoTProcesses may hold only the entries read before the failure.
        try 
        {
            int numBoTProcesses = CUtils.ReadFromStreamInt(ms);

            // A count of zero or less leaves BoTProcesses as it was rather than resetting it to
            // null.
            if (numBoTProcesses > 0)
            {
              this.BoTProcesses = new List<CCCBoTProcess>();

              for (int i = 0; i< numBoTProcesses; i++)
              {
                CCCBoTProcess bot = new CCCBoTProcess();
                bot.PlayerComponentId = CUtils.ReadFromStreamInt(ms);
                bot.StartTime = CUtils.ReadFromStreamLong(ms);
                this.BoTProcesses.Add(bot);
              }
            }
        }
        catch (Exception e) 
        {
            CDralaviaDebug.LogError("BoT ReadFromStream Error: "+e.Message);
        }
    }

    public void WriteToStream(MemoryStream ms)
    {
        m_ingameCoins.recalculate();
        m_premiumCoins.recalculate();

        CUtils.WriteToStream(ms, Id);
        CUtils.WriteToStream(ms, Name);
        CUtils.WriteToStream(ms, Country);
        CUtils.WriteToStream(ms, IngameCoins);
        // Written as an int and read back as an int, then cast to uint, so the bit pattern
        // survives the round trip.
        CUtils.WriteToStream(ms, (int)PremiumCoins);
        CUtils.WriteToStream(ms, Xp);
        CUtils.WriteToStream(ms, m_XpTotalNeededNextLevel);
        CDralaviaDebug.LogWarning("Write XpTotalNeededNextLevel: " + m_XpTotalNeededNextLevel);
        CUtils.WriteToStream(ms, Honour);
        CUtils.WriteToStream(ms, NumCastleSlots);
        CUtils.WriteToStream(ms, GoogleId);
        CUtils.WriteToStream(ms, AppleId);
        CUtils.WriteToStream(ms, FacebookId);
        CUtils.WriteToStream(ms, NumPremiumAmmo);
        CUtils.WriteToStream(ms, NumPremiumFireOption);
        CUtils.WriteToStream(ms, EnergyLastRaiseTime);
        CUtils.WriteToStream(ms, EnergyTimePerUnit);

        // Null and empty lists both produce a count of 0. Otherwise each entry writes its
        // component id followed by its start time, matching the read loop.
        if (this.BoTProcesses == null || this.BoTProcesses.Count == 0)
        {
          CUtils.WriteToStream(ms, 0);
        }
        else
        {
          CUtils.WriteToStream(ms, this.BoTProcesses.Count);
          for (int i = 0; i<this.BoTProcesses.Count; i++)
          { 
            CUtils.WriteToStream(ms, this.BoTProcesses[i].PlayerComponentId);
            CUtils.WriteToStream(ms, this.BoTProcesses[i].StartTime);
          }
        }
    }

    static string m_Value = "PLACEHOLDER_ACCOUNT_KEY";
    static string m_ValueLegacy = "PLACEHOLDER_LEGACY_ACCOUNT_KEY";
    static string m_Magic = "#:enc:#";
    
    public Boolean m_AccountInfoDirty = true;

    public void ReadAccountInfoFromStream(MemoryStream msAccountInfo)
    {
        CDralaviaDebug.LogWarning("ReadAccount info from stream");
        // Cleared first so that only CheckIsEncrypted, or a LoginMethod that differs from the
        // current one (it goes through the property setter), can mark the data for rewriting. The
        // three strings are assigned to their fields directly so they bypass their setters.
        m_AccountInfoDirty = false;
        String nameInput = CUtils.ReadFromStreamString(msAccountInfo);
        CheckIsEncrypted(nameInput);
        m_TempAccountName = DecryptString(nameInput);
        m_Password = DecryptString(CUtils.ReadFromStreamString(msAccountInfo));
        m_Email = DecryptString(CUtils.ReadFromStreamString(msAccountInfo));
        LoginMethod = (CCELoginMethod)CUtils.ReadFromStreamInt(msAccountInfo);
        CDralaviaDebug.LogWarning("m_TempAccountName " + m_TempAccountName + " " + m_Email);
    }

    /// <summary>
    /// Marks the data for rewriting in two cases. Either the name lacks the m_Magic prefix and so
    /// was stored as plain text, or it decrypts under the legacy key, which shows because a failed
    /// decryption returns the input unchanged. Only the name is checked; the password and e-mail
    /// are not.
    /// </summary>
    private void CheckIsEncrypted(string _Input)
    {
        if(!_Input.StartsWith(m_Magic))
        {
            m_AccountInfoDirty = true;
        }
        else
        {
            String res = DecryptString(_Input, m_ValueLegacy, true);
            if(res != _Input)
            {
                CDralaviaDebug.Log("Data used old key, rewrite");
                m_AccountInfoDirty = true;
            }
        }
    }

    public void WriteAccountInfoToStream(MemoryStream msAccountInfo)
    {
        // When nothing has changed, nothing is written and the stream passed in is left as it was.
        if (m_AccountInfoDirty == true)
        {
            m_AccountInfoDirty = false;
            CUtils.WriteToStream(msAccountInfo, EncryptString(m_TempAccountName));
            CUtils.WriteToStream(msAccountInfo, EncryptString(m_Password));
            CUtils.WriteToStream(msAccountInfo, EncryptString(m_Email));
            CUtils.WriteToStream(msAccountInfo, (int) LoginMethod);
        }
    }

    /// <summary>
    /// Produces m_Magic, then an 8-character random salt, then Base64 ciphertext. The salt and
    /// passphrase feed Rfc2898DeriveBytes: its first 16 bytes become a two-key TripleDES key and
    /// the next 8 bytes the IV, so DecryptString can rebuild both from the salt. For example, salt
    /// "a1b2c3d4" gives "#:enc:#a1b2c3d4" followed by the Base64 text.
    /// </summary>
    private static string EncryptString(String _Input, String _Value)
    {
        try
        {
            String result = m_Magic;
            String saltStr = CUtils.GetRandomAlphaNumericString(8);
            var deriveBytes = new Rfc2898DeriveBytes(_Value, Encoding.UTF8.GetBytes(saltStr));
            var rm = new TripleDESCryptoServiceProvider();
            rm.KeySize = 128;
            rm.Key = deriveBytes.GetBytes(16);
            rm.IV = deriveBytes.GetBytes(8);
            byte[] ret = PerformCryptography(rm.CreateEncryptor(), Encoding.UTF8.GetBytes(_Input));

            return result + saltStr + DralaviaConvert.ToBase64(ret);
        }
        catch (Exception ex)
        {
            CDralaviaDebug.LogError("Could not encrypt. Exception: " + ex);
        }
        // Reached only after an exception, so the plain input is returned as it is.
        return _Input;
    }

    private static string EncryptString(String _Input)
    {
        return EncryptString(_Input, m_Value);
    }

    private static string DecryptString(String _Input)
    {
        return DecryptString(_Input, m_Value, false);
    }

    /// <summary>
    /// Input without the m_Magic prefix is returned as it is. Otherwise the salt is the 8
    /// characters after the 7-character prefix, and the rest is Base64 ciphertext. If decryption
    /// with a non-legacy key throws, it retries once with the legacy key. If that also throws, the
    /// input is returned unchanged, which is how CheckIsEncrypted tells failure from success.
    /// _Silent only suppresses logging.
    /// </summary>
    private static string DecryptString(String _Input, String _Value, bool _Silent)
    {
        if(_Input.StartsWith(m_Magic))
        {
            try
            {
                String salt = _Input.Substring(m_Magic.Length, 8);
                String data = _Input.Substring(m_Magic.Length + 8);
                byte[] input = DralaviaConvert.FromBase64(data);
                var deriveBytes = new Rfc2898DeriveBytes(_Value, Encoding.UTF8.GetBytes(salt));
                var rm = new TripleDESCryptoServiceProvider();
                rm.KeySize = 128;
                rm.Key = deriveBytes.GetBytes(16);
                rm.IV = deriveBytes.GetBytes(8);
                byte[] result = PerformCryptography(rm.CreateDecryptor(), input);
                String decrypted = Encoding.UTF8.GetString(result);
                return decrypted;
            }
            catch (Exception ex)
            {
                if (_Value != m_ValueLegacy)
                {
                    if (!_Silent)
                    {
                        CDralaviaDebug.LogWarning("Could not decrypt: " + _Input + " Exception: " + ex);
                    }
                    return DecryptString(_Input, m_ValueLegacy, _Silent);
                }
                else
                {
                    if (!_Silent)
                    {
                        CDralaviaDebug.LogError("Could not decrypt: " + _Input + " Exception: " + ex);
                    }
                }
            }
        }

        return _Input;
    }

    /// <summary>
    /// Pushes all of the data through the transform. FlushFinalBlock must run before ms.ToArray so
    /// that the last padded block is included.
    /// </summary>
    static byte[] PerformCryptography(ICryptoTransform cryptoTransform, byte[] data) 
    { 
        using (var ms = new MemoryStream()) 
        using (var cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write)) 
        { 
            cryptoStream.Write(data, 0, data.Length); 
            cryptoStream.FlushFinalBlock(); 
            return ms.ToArray(); 
        } 
    }

    /// <summary>
    /// Adds the start count to Level times the factor, truncated toward zero, then caps the sum at
    /// NumElementsMax. For example, start 4, factor 0.5 and level 7 give 4 + 3 = 7, and a max of 6
    /// would return 6. There is no lower bound.
    /// </summary>
    public static int CalcNumAllowedElements(int _Level)
    {
        int n = CCCBaseConfiguration.Instance.NumElementsStart + (int)(_Level * CCCBaseConfiguration.Instance.NumElementsLevelFactor);
        if (n > CCCBaseConfiguration.Instance.NumElementsMax)
        {
            n = CCCBaseConfiguration.Instance.NumElementsMax;
        }
        return n;
    }

    /// <summary>
    /// Compares Xp with XpTotalNeededNextLevel. When it has been reached, the cache is reset to -1
    /// so the next read fetches the total for the new level. For example, with a cached 500, Xp 520
    /// returns true, while Xp 480 returns false and keeps the cache.
    /// </summary>
    public bool CheckLevelUp(int _TotalNeededNextLevel)
    {
        if (XpTotalNeededNextLevel <= m_Xp.Xp)
        {
            m_XpTotalNeededNextLevel = -1;
            return true;
        }
        return false;
    }
}
