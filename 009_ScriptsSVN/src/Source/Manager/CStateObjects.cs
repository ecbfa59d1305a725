using UnityEngine;

/// <summary>
/// The states of a GUI button. The game's files name each state in several ways; those names are aliases.
/// </summary>
public class CStateObjects : MonoBehaviour
{
    public enum EState
    {
        RELEASED = 0,
        PRESSED = 1,
        OVER = 2,
        INACTIVE = 3,

        // idle, clickable
        eReleased = RELEASED,
        EActive = RELEASED,
        STATE_ACTIVE = RELEASED,
        STATE_ON = RELEASED,
        ERender = RELEASED,

        // held down
        ePressed = PRESSED,
        STATE_RELEASED = PRESSED,
        ACTIVE = PRESSED,
        E_ACTIVE = PRESSED,

        eOver = OVER,

        // not clickable
        STATE_INACTIVE = INACTIVE,
        EDisabled = INACTIVE,
        EInvisible = INACTIVE,
        STATE_OFF = INACTIVE,
    }
}
