/*
 * Turns the object into a trigger-only shield; when an object carrying CCCAmmo enters it, that
 * object is told it hit this shield at the shield's position.
 */
using UnityEngine;

using System.Reflection;


[AddComponentMenu("DRALAVIAGame/Shield")] 


[ObfuscationAttribute(Exclude = true)]
public class CCCShield : MonoBehaviour
{
    public PlayerType PlayerType
    {
        set{m_playerType = value;}
        get{return m_playerType;}
    }

    public ShieldType ShieldType
    {
        set{m_shieldType = value;}
        get{return m_shieldType;}
    }

    protected PlayerType m_playerType ;
    ShieldType m_shieldType;


    void Awake()
    {
        Rigidbody rb = GetComponent<Rigidbody>();

        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody>();
        }
        
        // A kinematic rigidbody lets the trigger colliders report contacts without physics pushing
        // the shield around.
        rb.isKinematic = true;

        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);
    }
    

    protected virtual void OnTriggerEnter(Collider other)
    {
	    // CCCAmmo is looked up on the rigidbody's object, which may be a different object from the
	    // one holding the collider.
	    if (other.attachedRigidbody != null)
        {
            CCCAmmo cola = other.attachedRigidbody.gameObject.GetComponent<CCCAmmo>();
            if (cola != null)
            {
                cola.ExternCallTriggerEnterEvent(gameObject,gameObject.transform.position);
            }
        }
    }
}
