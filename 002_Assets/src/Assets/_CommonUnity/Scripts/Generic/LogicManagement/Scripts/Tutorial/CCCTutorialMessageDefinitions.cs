/// <summary>
/// Static holder for a tutorial message tag enum with one member.
/// </summary>
public static class CCCTutorialMessageDefinitions {
    public enum ETutorialMessageTag {
        ConnectWithMultiplayer = 1
    }
}
