/// <summary>
/// Device platforms as numbers 0 to 5, Testing at 255, and aliases sharing those values.
/// </summary>
public enum UserDevicePlatform
{
	None=0,
	Android=1,
	IOS=2,
	WindowsPhone=3,
	Webbrowser=4,
	Amazon=5,
	Testing=255,
	DefaultPlatformUnknown = None,
	AndroidPlatform = Android,
	iOSPlatform = IOS,
	IPhone = IOS,
	WindowsPlatform = WindowsPhone,
	WPhone = WindowsPhone,
	IWindow = WindowsPhone,
	AmazonPlatform = Amazon,
};
