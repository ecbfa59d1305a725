/*
 * Holds the plugin value that the attack report messages cast to int.
 */
namespace letn
{
    public enum EGamePlugin
    {
        EPlugin_CannonCracker = 101
    }
}
