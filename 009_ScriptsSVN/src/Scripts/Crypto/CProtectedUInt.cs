using System;
using System.Linq; 

// This class is the secure storage of any unsigned integer

// If the uint is changed with any other means that setValue then it will be reset to zero
// Yes - this is as if this class was "const" - just that you have to know
// WHERE the number is set manually, and then always implement either setValue(..) or changeValue(..), 
// when you intentionally change the number.

// You can mess up the variable in 4 ways:
// 1. you can always find out WHAT is the number, by looking into m_NumberCache.
// 2. you can find out WHAT the number was before anyway messed it up, from the memory at m_SavedNumbers[]
// 3. you can change it, but that usually results to it being set to zero.
// 4. if the integer is > 2.147.483.647, then it autmatically gets as 2.147.483.647 (minimising the chance of overflowing errors.)

public class CProtectedUInt 
{
    /// <summary>
    /// The stored number is kept as five two-digit groups in m_savedNumbers, each as m_magicnumber
    /// minus the group; m_numberCache is only a readable copy.
    /// </summary>
    UInt32 m_magicnumber = 0;
    UInt32[] m_savedNumbers;
    UInt32 m_numberCache = 0;
    
    
    // Use these four functions ALWAYS instead of changing the value manually!
    public CProtectedUInt()
    {
        // This must be set before resetValue(), because resetValue fills every slot with
        // m_magicnumber.
        m_magicnumber = 199;
        resetValue();
    }

    public CProtectedUInt( UInt32 value )
        :this()
    {        
        setValue(value);
    }

    public UInt32 getValue()
    {
        return m_numberCache;
    }

    public void setValue(UInt32 value)
    {      
        encryptValue(value);
    }
    
    /// <summary>
    /// The result equals value while m_numberCache matches the stored groups: cache 10, stored 10,
    /// value 7 gives b = 3 and 10 - 3 = 7. A cache altered since the last write moves the result by
    /// the same amount.
    /// </summary>
    public void changeValue(UInt32 value)
    {  
        UInt32 a = decryptValue();
        UInt32 b = m_numberCache - value;
        m_numberCache = a - b;
        encryptValue(m_numberCache);
    }
    
    public void resetValue()
    { 
        m_numberCache = 0;
        // Every slot equal to m_magicnumber decodes to the group "00", so this stores zero,
        // matching the cache.
        m_savedNumbers = new UInt32[5] { m_magicnumber, m_magicnumber, m_magicnumber, m_magicnumber, m_magicnumber };
    }
   
    // Safe: this is NOT a permanent change, so there is no possible methods to change this class with this function.
    public void recalculate()
    {       
        // This restores the cache from the stored groups. Groups outside their range reset the
        // whole value to zero.
        m_numberCache = decryptValue();
    }

    // private functions
    private void encryptValue( UInt32 value ) 
    {      
        // Capping at Int32.MaxValue keeps the value to ten digits, which fills exactly the five
        // two-digit groups below.
        if (value > 2147483647)
            value = 2147483647; 

        m_numberCache = value;

        // Example: 42 gives "00 00 00 00 42", stored as {199, 199, 199, 199, 157} with the magic
        // number 199.
        string[] numbers = value.ToString("00 00 00 00 00").Split(' ');

        for (int i = 0; i < m_savedNumbers.Length; i++)
        {
            m_savedNumbers[i] = m_magicnumber - UInt32.Parse(numbers[i]);
        }
    }

    private UInt32 decryptValue()
    {      
        string result = string.Empty;

        foreach (UInt32 i in m_savedNumbers)
        {
            UInt32 minvalue = m_magicnumber - 99;
            // Each slot must lie in [magic - 99, magic], that is [100, 199], so it decodes to a
            // group from 00 to 99. Any other value resets the storage to zero and returns 0.
            if (i < minvalue || i > m_magicnumber)
            {
                resetValue();
                return getValue();
            }

            result += (m_magicnumber - i).ToString("00");
        }

        UInt32 number = UInt32.Parse(result);
        if (number > 2147483647)
            number = 2147483647; 

        return number;
    }  
}
