using UnityEngine;

using System;
using System.Reflection;


[ObfuscationAttribute(Exclude = true)]
class CCCStoneShadow : MonoBehaviour
{
    private Transform parent;
    public Transform shadowObj;

    public void Awake()
    {
        parent = transform;
        
        if (parent.parent != null && parent.parent.name.EndsWith("Destructible"))
        {
            shadowObj = (Transform)((GameObject)UnityEngine.GameObject.Instantiate(gameObject)).transform;
            shadowObj.name = gameObject.name + "_" + shadowObj;
            shadowObj.transform.parent = parent;
        }
        else
        {
            Destroy(this);
        }
        
    }

    public void Start()
    {
        if (shadowObj != null)
        {
            shadowObj.localScale = new Vector3(shadowObj.localScale.x, -0.5f * shadowObj.localScale.y, shadowObj.localScale.z);

            tk2dSprite  shadowSprite = shadowObj.GetComponent<tk2dSprite>();
            
            #if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
            shadowSprite.color = new Color(0, 0, 0, 0.25f);
            #else
            shadowSprite.color = new Color(0, 0, 0, 0.25f);
            #endif

            Collider col = shadowSprite.GetComponent<Collider>();

            float height = col.bounds.max.y - col.bounds.min.y;

            shadowObj.localPosition = new Vector3( 0, -1.25f * height, 5);
        }
    }
}
