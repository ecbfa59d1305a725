/// <summary>
/// Holds shared compile-time settings and hands out layout layers 16 to 30. GetAndLockLayoutLayer
/// marks the lowest free layer as used in s_UsedLayers, FreeLockedLayoutLayer releases it, and
/// ConvertLayerToMask turns a layer into a bit mask.
/// </summary>
public class CGlobalsBase
{
	// GENERAL DEBUG
	public const bool KGF_Debug_Console      = false;// Globale Konsole
	public const bool KGF_Debug_AdminMenu    = false;// Admin-Menü
	public const bool KGF_Debug_InstantLogin = false;// Immer direkt einloggen 
	
	//Camera and game setup
	public const int TargetScreenX      = 1024;
	public const int TargetScreenY      = 768;

	public const int SCREEN_DARKEN_TIMEOUT = 5 * 60; // 5 Sekunden * 60 Fps
	
	public const float TargetOrthoSize = 100.0f;
	public const float OrthoSizeNormal = 1.25f * TargetOrthoSize;

	public const float CameraDepthGame = -5.0f;
	
	//3rd vs 2nd Perspective
	public const float GUIOrthoSize = 384;
	public const float TargetPhysicsDepth = 0.5f;

	// Asset defaults
	public const int MaxTextureSize = 2048;

	private static bool[] s_UsedLayers = new bool[16];

	private const int LayoutLayerFirst           =   16;
	private const int LayoutLayerLast            =   30;

	public const float LayoutCameraDepthDefault = 20.0f;

	public static int GetAndLockLayoutLayer()
	{
		for( int i = LayoutLayerFirst; i <= LayoutLayerLast; ++i )
		{
			// Slot i-16 tracks layer i, so layer 16 uses index 0 and layer 30 uses index 14.
			if( s_UsedLayers[i-LayoutLayerFirst] == false )
			{
				s_UsedLayers[i-LayoutLayerFirst] = true;
				return i;
			}
		}
		
		CDralaviaDebug.LogError("No more layout layers available");
		// When all 15 layers are taken, the error is logged and 31 is returned.
		return LayoutLayerLast + 1; // error: return one layer too high
	}
	
	public static void FreeLockedLayoutLayer( int _Layer )
	{
		// Releasing a layer outside 16..30, or one that is not currently locked, only logs an
		// error.
		if( _Layer >= LayoutLayerFirst && _Layer <= LayoutLayerLast
			&& s_UsedLayers[_Layer-LayoutLayerFirst] == true )
		{
			s_UsedLayers[_Layer-LayoutLayerFirst] = false;
		}
		else
		{
			CDralaviaDebug.LogError( "Layout Layer " + _Layer + " is not locked at this time or an invalid layer!" );
		}
	}
	
	public static int ConvertLayerToMask(int _iLayer)
	{
		// Example: layer 17 gives 1 << 17 = 131072.
		return 1 << _iLayer;
	}
}
