using System.Reflection;
using UnityEngine;

/// <summary>
/// this is a simple skript to catch the colission of ammo with the environment and handle what to do
/// </summary>
[Obfuscation(Exclude = true)]
public class CCCEnvironment : MonoBehaviour
{
	#region Constructor

	public CCCEnvironment()
	{
	}
	#endregion

    #region UnityMethods

    /// <summary>
    /// we are using this builtin method to set the flags
    /// </summary>
	protected virtual void Awake()
	{
        // A kinematic rigidbody keeps the object fixed under physics while still producing trigger
        // events for objects that touch it.
        Rigidbody rigidBody = gameObject.GetComponent<Rigidbody>();
        if (rigidBody == null)
        {
            rigidBody = gameObject.AddComponent<Rigidbody>();
        }
        rigidBody.isKinematic = true;

        // All colliders become triggers, so hits arrive through OnTriggerEnter rather than as
        // collisions.
        CUnityUtils.SetAllColliderTriggerFlag(gameObject, true);
	}

    /// <summary>
    /// Only the first match is notified, in the order ammo, match component, destructible;
    /// colliders without an attached rigidbody are ignored.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
	{
		//just to be on the safe side, check if we really have a rigidbody
        if (other.attachedRigidbody != null)
        {
            //handle and check CCCAmmo-Touchs
            CCCAmmo ammo = other.attachedRigidbody.gameObject.GetComponent<CCCAmmo>();
            if (ammo != null)
            {
				//if we have a CCCAmmo-component we have to move the function call from the ammo to this script and do it with our function
                ammo.ExternCallTriggerEnterEvent(gameObject, ammo.transform.position);
            }
            else
            {
                //if the moving object does not have a CCCAmmo-component, look if it (strange but just to be safe) has a match component
                CCCMatchComponent matchComponent = other.attachedRigidbody.gameObject.GetComponent<CCCMatchComponent>();
                if (matchComponent != null)
                {
                    // A match component gets the stay event, not the enter event.
                    matchComponent.ExternCallTriggerStayEvent(gameObject);
                }
                else
                {
                    //if we still do not found any match componemnt, look if we are touched by something a destructible
                    CCCEnvironmentDestructible destructible = other.attachedRigidbody.gameObject.GetComponent<CCCEnvironmentDestructible>();
                    if (destructible != null)
                    {
                        destructible.ExternCallTriggerEnterEvent(gameObject, destructible.transform.position);
                    }
                }
            }
        }
	}
    #endregion
}
