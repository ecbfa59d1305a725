/*
 * Registers the converter for the editor's last visited info block, passing bytes through
 * unchanged for any versions.
 */
using UnityEngine;

#region converter_editorlastvisited
[BlockConverter(CCCLocalDataStorage.APFLAG_EDITOR_LAST_VISITED_INFO)]
class CCCBlockConverterEditorLastVisitedInfo : IBlockConverter
{
    public byte[] ConvertBytes(byte[] _Bytes, int _SrcVersion, int _DstVersion)
    {
        return _Bytes;
    }
}
#endregion // converter_editorlastvisited
