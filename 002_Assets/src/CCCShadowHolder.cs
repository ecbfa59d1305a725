/*
 * Keeps up to five shadow pieces for one object in slots 0 to 4 and links them into a tree centred
 * on slot 2, so that only root shadows are drawn and each root stretches over its linked group.
 * AddShadowObject fills a slot. Start then builds the links once with calculateHierarchy and sets
 * RightShadow from the object's component, and each set of RightShadow redraws every shadow.
 * destroyMe tears the pieces down and removes this holder.
 */
using UnityEngine;

using System.Reflection;


[ObfuscationAttribute(Exclude = true)]
class CCCShadowHolder : MonoBehaviour 
{
    /// <summary>
    /// Sized to five in Awake, so the middle index is 5 / 2 = 2.
    /// </summary>
    CCCShadowObject[] shadowList;

    bool _rightShadow;

    public bool RightShadow
    {
        get { return _rightShadow; }
        set 
        { 
            _rightShadow = value;
            updateShadows();
        }
    }

    public void Awake()
    {
        shadowList = new CCCShadowObject[5];
    }
    
    public void Start()
    {
        // The links must exist before RightShadow is set below, because the setter redraws using
        // them.
        calculateHierarchy();
        // A CCCMatchComponent is preferred, with a plain CCCComponent as the fallback; its Flipped
        // value picks the shadow side.
        CCCComponent component = GetComponent<CCCMatchComponent>();
        if (component == null)
        {
            component = GetComponent<CCCComponent>();
        }

        if (component != null)
        {
            RightShadow = component.Flipped;
        }
        else
        {
            CDralaviaDebug.LogError("component script not found", CDralaviaLogType.E_GAMEPLAY);
        }
    }

    public void OnDestroy()
    {
        destroyMe();
    }

    public void AddShadowObject(int id, GameObject shadowGO, CCCShadowObject shadowComp)
    {
        shadowList[id] = shadowComp;
        // Slot index minus two, so slots 0 to 4 become ids -2 to 2 and the middle slot is 0;
        // shadow positions are computed from these ids.
        shadowComp.id = id-2;
        shadowComp.shadowGameObj = shadowGO;
        shadowComp.shadowHolder = this;
    }

    /// <summary>
    /// Slots above the middle link toward index 0 and slots below toward the last index; for slot
    /// 1, slot 0 becomes its child and slot 2 its parent. Empty and half-sized slots are skipped
    /// and never linked, and only entries present when this runs are linked.
    /// </summary>
    public void calculateHierarchy()
    {
        //mid
        int mid = shadowList.Length / 2;

        if (shadowList[mid] != null)
        {
            if (checkList(mid - 1))
                shadowList[mid].childShadows.Add(shadowList[mid - 1]);

            if (checkList(mid+1))
                shadowList[mid].childShadows.Add(shadowList[mid + 1]);
        }
        
        // up...
        for (int i = mid - 1; i >= 0; i--)
        {
            if(shadowList[i] == null || shadowList[i].halfSized)
            {
                continue;
            }

            if (i > 0 && checkList(i - 1))
                shadowList[i].childShadows.Add(shadowList[i - 1]);

            if (checkList(i + 1))
                shadowList[i].parentShadow = shadowList[i + 1];
        }

        //down
        for (int i = mid+1; i < shadowList.Length; i++)
        {
            if(shadowList[i] == null || shadowList[i].halfSized)
            {
                continue;
            }

            if(i < shadowList.Length-1 && checkList(i + 1))
                shadowList[i].childShadows.Add(shadowList[i + 1]);

            if (checkList(i - 1))
                shadowList[i].parentShadow = shadowList[i - 1];
        }
    }

    public void updateShadows()
    {
        foreach (CCCShadowObject shadow in shadowList)
        {
            if(shadow == null)
            {
                continue;
            }

            // Only a shadow without a parent is made visible; linked children are hidden because
            // their root covers them.
            shadow.setState(shadow.parentShadow == null);
            shadow.updatePosition();
        }
    }

    public void destroyMe()
    {
        if (shadowList == null || shadowList.Length == 0)
	    {

	    	return;
	    }

        int mid = shadowList.Length/2;
        for (int i = 0; i < mid; i++)
        {
            if (shadowList.Length > i && shadowList[i] != null)
            {
                shadowList[i].destroyMe(false);
            }
        }

        for (int i = shadowList.Length; i > mid; i--)
        {
            if (shadowList.Length > i && shadowList[i] != null)
            {
                shadowList[i].destroyMe(false);
            }
        }

        if (shadowList[mid] != null)
        {
            shadowList[mid].destroyMe(false);
        }

        shadowList = null;

        Destroy(this);
    }


    


    /// <summary>
    /// True for an occupied slot that is not half-sized.
    /// </summary>
    bool checkList(int index)
    {
        return shadowList[index] != null && shadowList[index].halfSized == false;
    }
    
}
