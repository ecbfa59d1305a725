public enum UserDevicePlatform
{
	None=0,
	Android=1,
	IOS=2,
	WindowsPhone=3,
	Webbrowser=4,
	Amazon=5,
	Testing=255
};
