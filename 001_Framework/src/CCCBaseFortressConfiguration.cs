using System;
using System.IO;


/// <summary>
/// Fortress configuration of one player.
/// </summary>
public class CCCBaseFortressConfiguration
{
    /// <summary>
    /// Id of this object.
    /// </summary>
    public int Id;

    /// <summary>
    /// Local id. Only used to sync with the server.
    /// </summary>
    public int LocalId;

    /// <summary>
    /// True if this object has to be removed after sync.
    /// </summary>
    public bool DeleteAfterSync;

    /// <summary>
    /// Time stamp of this configuration.
    /// </summary>
    public DateTime Time;

    /// <summary>
    /// Id of Player
    /// </summary>
    public int PlayerId;

    /// <summary>
    /// Slot of this fortress configuration.
    /// </summary>
    public int Slot;

    /// <summary>
    /// Name of this fortress.
    /// </summary>
    public string Name;

    /// <summary>
    /// Fortress components.
    /// </summary>
    public byte[] Components;

    /// <summary>
    /// Fortress buffs.
    /// </summary>
    public CCCBasePlayerBuff [] Buffs;

    /// <summary>
    /// Total ap of this fortress.
    /// </summary>
    public int TotalAp;

    /// <summary>
    /// Total hp of this fortress.
    /// </summary>
    public int TotalHp;

    /// <summary>
    /// Rating of this fortress.
    /// </summary>
    public float Rating;

    /// <summary>
    /// If true then this configuration will be sent to the server if it has a new Id.
    /// </summary>
    public bool SyncWithServer = true;

    /// <summary>
    /// True if this fortress is valid. Only used by the set fortress command.
    /// </summary>
    public bool Valid;

    /// <summary>
    /// Vanity items of this fortress.
    /// </summary>
    public CCCBasePlayerComponent [] VanityItems;

    /// <summary>
    /// Read this object from the binary stream.
    /// </summary>
    public void ReadFromStream ( MemoryStream ms )
    {
        Id = CUtils.ReadFromStreamInt ( ms );
        LocalId = CUtils.ReadFromStreamInt ( ms );
        Time = new DateTime ( ( long ) CUtils.ReadFromStreamDouble ( ms ), DateTimeKind.Utc );
        PlayerId = CUtils.ReadFromStreamInt ( ms );
        Slot = CUtils.ReadFromStreamInt ( ms );
        Name = CUtils.ReadFromStreamString ( ms );
        // The count is checked against the bytes left before the array is allocated. A corrupt
        // count therefore throws InvalidDataException instead of allocating a huge array.
        int numComponents = ReadElementCount ( ms );
        Components = new byte [ numComponents ];
        // Because numComponents is no more than the remaining bytes, MemoryStream.Read fills the
        // whole array here.
        ms.Read ( Components, 0, numComponents );
        TotalAp = CUtils.ReadFromStreamInt ( ms );
        TotalHp = CUtils.ReadFromStreamInt ( ms );
        Rating = CUtils.ReadFromStreamFloat ( ms );
        // These three bools come in the same order WriteToStream writes them; swapping any two
        // would mix the flags.
        SyncWithServer = CUtils.ReadFromStreamBool ( ms );
        DeleteAfterSync = CUtils.ReadFromStreamBool ( ms );
        Valid = CUtils.ReadFromStreamBool ( ms );
        Buffs = new CCCBasePlayerBuff [ ReadElementCount ( ms ) ];

        for ( int i = 0; i < Buffs.Length; ++i )
        {
            Buffs [ i ] = new CCCBasePlayerBuff ();
            Buffs [ i ].Id = CUtils.ReadFromStreamInt ( ms );

            // An Id of -1 marks an empty slot with no StaticId after it, so the slot stays null. A
            // real buff or vanity item must therefore never have Id -1.
            if ( Buffs [ i ].Id == -1 )
            {
                Buffs [ i ] = null;
            }
            else
            {
                Buffs [ i ].StaticId = CUtils.ReadFromStreamInt ( ms );
            }
        }

        VanityItems = new CCCBasePlayerComponent [ ReadElementCount ( ms ) ];

        for ( int i = 0; i < VanityItems.Length; ++i )
        {
            VanityItems [ i ] = new CCCBasePlayerComponent ();
            VanityItems [ i ].Id = CUtils.ReadFromStreamInt ( ms );

            if ( VanityItems [ i ].Id == -1 )
            {
                VanityItems [ i ] = null;
            }
            else
            {
                VanityItems [ i ].StaticId = CUtils.ReadFromStreamInt ( ms );
            }
        }
    }

    /// <summary>
    /// Reads an element count from the stream. Every element occupies at least one byte,
    /// so the count can never exceed the number of bytes left in the stream.
    /// </summary>
    private static int ReadElementCount ( MemoryStream ms )
    {
        int count = CUtils.ReadFromStreamInt ( ms );

        // Every element takes at least one byte, so a count above the remaining length cannot come
        // from valid data. Example: with 10 bytes left, a count of 11 throws, while 10 passes.
        // Buffs and vanity items take four or more bytes each, so for them this is only an upper
        // bound.
        if ( count < 0 || count > ms.Length - ms.Position )
        {
            throw new InvalidDataException ( "Element count " + count + " does not fit the remaining stream data." );
        }

        return count;
    }

    /// <summary>
    /// Write this object to the specified stream.
    /// </summary>
    public void WriteToStream ( MemoryStream ms )
    {
        CUtils.WriteToStream ( ms, Id );
        CUtils.WriteToStream ( ms, LocalId );
        CUtils.WriteToStream ( ms, ( double ) Time.Ticks );
        CUtils.WriteToStream ( ms, PlayerId );
        CUtils.WriteToStream ( ms, Slot );
        // A null Name is written as an empty string, so it reads back as empty, not null.
        CUtils.WriteToStream ( ms, Name ?? string.Empty );
        // Components must not be null here. Name, Buffs and VanityItems each have null handling.
        CUtils.WriteToStream ( ms, Components.Length );
        CUtils.WriteToStream ( ms, Components, 0, Components.Length );
        CUtils.WriteToStream ( ms, TotalAp );
        CUtils.WriteToStream ( ms, TotalHp );
        CUtils.WriteToStream ( ms, Rating );
        CUtils.WriteToStream ( ms, SyncWithServer );
        CUtils.WriteToStream ( ms, DeleteAfterSync );
        CUtils.WriteToStream ( ms, Valid );

        // write buffs
        if ( Buffs != null )
        {
            CUtils.WriteToStream ( ms, Buffs.Length );

            foreach ( CCCBasePlayerBuff buff in Buffs )
            {
                if ( buff != null )
                {
                    CUtils.WriteToStream ( ms, buff.Id );
                    CUtils.WriteToStream ( ms, buff.StaticId );
                }
                else
                {
                    CUtils.WriteToStream ( ms, -1 );
                }
            }
        }
        else
        {
            // A null array is written as count 0, so it reads back as an empty array, not null.
            CUtils.WriteToStream ( ms, 0 );
        }

        // write vanity items
        if ( VanityItems != null )
        {
            CUtils.WriteToStream ( ms, VanityItems.Length );

            foreach ( CCCBasePlayerComponent vanityItem in VanityItems )
            {
                if ( vanityItem != null )
                {
                    CUtils.WriteToStream ( ms, vanityItem.Id );
                    CUtils.WriteToStream ( ms, vanityItem.StaticId );
                }
                else
                {
                    CUtils.WriteToStream ( ms, -1 );
                }
            }
        }
        else
        {
            CUtils.WriteToStream ( ms, 0 );
        }
    }
}
