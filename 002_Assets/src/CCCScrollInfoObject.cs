/// <summary>
/// Re-activates its own GameObject when Unity calls Awake on it.
/// </summary>
public class CCCScrollInfoObject : UnityEngine.MonoBehaviour
{
    protected void Awake()
    {
        this.gameObject.SetActive(true);
    }
}
