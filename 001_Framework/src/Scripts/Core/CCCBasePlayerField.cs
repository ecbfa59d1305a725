/*
 * A player's state on one field, saved as four ints. PlayAnimation and BaseField are not in the
 * stream, and ReadFromStream leaves them untouched.
 */
using System.IO;

public class CCCBasePlayerField
{
    public int FieldId;
    public FieldStatus Status;
    public int FortressId;
    public int Stars;

    public bool PlayAnimation;

    public CCCBaseField BaseField;

    public CCCBasePlayerField()
    {

    }

    public void ReadFromStream(MemoryStream ms)
    {
        // FortressId comes before Status here and in WriteToStream, and the two orders must stay
        // matched.
        FieldId = CUtils.ReadFromStreamInt(ms);
        FortressId = CUtils.ReadFromStreamInt(ms);
        Status = (FieldStatus)CUtils.ReadFromStreamInt(ms);
        Stars = CUtils.ReadFromStreamInt(ms);
    }

    public void WriteToStream(MemoryStream ms)
    {
        CUtils.WriteToStream(ms, FieldId);
        CUtils.WriteToStream(ms, FortressId);
        CUtils.WriteToStream(ms, (int)Status);
        CUtils.WriteToStream(ms, Stars);
    }
}
