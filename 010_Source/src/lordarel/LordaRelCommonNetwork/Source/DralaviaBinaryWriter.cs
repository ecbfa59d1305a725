/*
 * Writes numbers through BinaryWriter, converting each value with CUtils.ToBigEndianArray before
 * writing its bytes; every other type keeps BinaryWriter's own encoding.
 */
using System.IO;

class DralaviaBinaryWriter : BinaryWriter

{
    public DralaviaBinaryWriter(Stream output) : base( output )
    {
    }

    public override void Write(double value)
    {
        byte[] bytes = CUtils.ToBigEndianArray(value);
        Write(bytes);
    }

    public override void Write(float value)
    {
        byte[] bytes = CUtils.ToBigEndianArray(value);
        Write(bytes);
    }

public override void Write(int value)
{
    byte[] bytes = CUtils.ToBigEndianArray(value);
    Write(bytes);
}

public override void Write(long value)
{
    byte[] bytes = CUtils.ToBigEndianArray(value);
    Write(bytes);
}

public override void Write(short value)
{
    byte[] bytes = CUtils.ToBigEndianArray(value);
    Write(bytes);
}

public override void Write(uint value)
{
    byte[] bytes = CUtils.ToBigEndianArray(value);
    Write(bytes);
}

/// <summary>
/// Unsigned values are cast unchecked to the signed type of the same width, which keeps the bit
/// pattern, e.g. ushort 65535 becomes short -1.
/// </summary>
public override void Write(ulong value)
{
    byte[] bytes = CUtils.ToBigEndianArray(unchecked((long)value));
    Write(bytes);
}

public override void Write(ushort value)
{
    byte[] bytes = CUtils.ToBigEndianArray(unchecked((short)value));
    Write(bytes);
}  
}
