/*
 * Draws one stretched ground shadow for a piece and can link it to neighbouring shadows, so that a
 * root shadow grows to cover its whole group. On its first successful call updatePosition sets up
 * the sprite mesh. Each call then recomputes the group length and centre from childShadows, moves
 * the mesh's lowest vertices when the length changes, and places and scales the shadow object.
 * updatePosition needs shadowHolder, which AddShadowObject sets together with id and
 * shadowGameObj. destroyMe unlinks this shadow from its parent and children.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Reflection;


[ObfuscationAttribute(Exclude = true)]
class CCCShadowObject : MonoBehaviour 
{
    public int id;
    public List<CCCShadowObject> childShadows;
    public CCCShadowObject parentShadow;
    public GameObject shadowGameObj;
    public CCCShadowHolder shadowHolder;
    /// <summary>
    /// Set in Awake for objects whose name contains Mount; such shadows get half the scale and
    /// double the vertex shift and stay out of the holder's links.
    /// </summary>
    public bool halfSized;

    private const float SHADOW_ALPHA = 0.5f;

    private Transform myTransform;
    private Transform shadowGameObjTransform;
    private float centerPos;
    private int shadowLength;
    private int lastShadowLength;
    private tk2dSprite sprite;

    /// <summary>
    /// Original vertex x values, so each shift starts from the unmoved shape instead of adding up.
    /// </summary>
    private float[] verticesXVars;
    private Vector3[] vertices;
    /// <summary>
    /// Indices of the vertices with the lowest y, found once and shifted along x whenever the
    /// length changes.
    /// </summary>
    private List<int> idsOfLowestVertices;
    private Mesh myMesh;

    private const float VECTOR_MOVE_FACTOR = 0.75f;
    private const float SHADOW_LENGTH_FACTOR = 1.0f;
    private const float MOVE_Y_OFFSET = 0.0f;
    

    //-------------------------------------------------------------

    public void Awake()
    {
        idsOfLowestVertices = new List<int>();
        childShadows = new List<CCCShadowObject>();
        parentShadow = null;
        sprite = null;
        myMesh = null;
        halfSized = gameObject.name.IndexOf("Mount") >= 0;
        shadowLength = 0;
        lastShadowLength = -1;
        centerPos = 0;
        id = 0;
        myTransform = gameObject.transform;
    }

    //---------------------------------------------------

    public void updatePosition()
    {
        // Returns early when there is no shadow object or no tk2dSprite under it; the setup below
        // runs again on later calls until a sprite is found.
        if(shadowGameObj == null)
        {
            return;
        }
        if(shadowGameObjTransform == null)
        {
            shadowGameObjTransform = shadowGameObj.transform;
        }
        if(sprite == null)
        {
            sprite = shadowGameObj.GetComponentInChildren<tk2dSprite>();
            if(sprite == null)
            {
                return;
            }
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, SHADOW_ALPHA);
            if(shadowHolder.RightShadow)
            {
                sprite.transform.localScale = new Vector3(-1, 1, 1);
            }

            MeshFilter filter = sprite.GetComponent<MeshFilter>();
            myMesh = filter.mesh;

            vertices = new Vector3[myMesh.vertices.Length];
            verticesXVars = new float[vertices.Length];
            myMesh.vertices.CopyTo(vertices, 0);
            for(int i = 0; i < vertices.Length; i++)
            {
                verticesXVars[i] = vertices[i].x;
            }
            
            // The minimum starts at 0, so only vertices below 0 can lower it; if none are below 0,
            // the vertices with y exactly 0 are taken.
            float min = 0;

            foreach(Vector3 v in vertices)
            {
                if(v.y < min)
                {
                    min = v.y;
                }
            }

            for(int i = 0; i < vertices.Length; i++)
            {
                if(vertices[i].y == min)
                {
                    idsOfLowestVertices.Add(i);
                }
            }
        }

        calcLength();
        calcCenter();

        // Vertices are rewritten only when the length changes; lastShadowLength starts at -1, so
        // the first call always writes them.
        if(lastShadowLength != shadowLength)
        {
            lastShadowLength = shadowLength;

            foreach(int i in idsOfLowestVertices)
            {
                // Length is at least 1, so the division is safe; length 1 gives 7.5 + 0.2 = 7.7, a
                // shift of 7.7 * 0.75 = 5.775 to the left, doubled for half-sized shadows.
                float factor = 7.5f/shadowLength + 0.2f * shadowLength;
                if(halfSized)
                {
                    factor *= 2;
                }
                vertices[i] = new Vector3(verticesXVars[i] - factor * VECTOR_MOVE_FACTOR, vertices[i].y, vertices[i].z);
            }
            
            myMesh.vertices = vertices;
        }


        // Length 1 gives 2.6 + 0.6 = 3.2, halved to 1.6 for half-sized shadows; this value is
        // applied to the x scale and the fixed 1.5 to the y scale.
        float yScale = 2.6f * shadowLength + 0.6f / shadowLength;
        if(halfSized)
        {
            yScale *= 0.5f;
        }
        float xScale = 1.5f;

        float move = MOVE_Y_OFFSET;

        shadowGameObjTransform.localPosition = new Vector3(centerPos, -15.75f + move, 20);
        shadowGameObjTransform.localScale = new Vector3(yScale, xScale, sprite.scale.z);
        shadowGameObjTransform.localRotation = Quaternion.identity;
    }

    //----------------------------------------------

    public void setState(bool state)
    {
        if(shadowGameObj != null)
        {
            // Only the first child of the shadow object is toggled.
            shadowGameObj.transform.GetChild(0).gameObject.SetActive(state);
        }
    }

    //-----------------------------------

    public void destroyMe(bool updateShadows)
    {
        // Children lose their parent here, so on the next redraw they count as roots and are shown
        // again; passing true redraws through the holder right away.
        if (shadowGameObj != null)
        {
            Destroy(shadowGameObj);
        }

        if (parentShadow != null)
        {
            parentShadow.childShadows.Remove(this);
        }

        foreach (CCCShadowObject cs in childShadows)
        {
            cs.parentShadow = null;
        }

        if (updateShadows)
        {
            shadowHolder.updateShadows();
        }

        Destroy(this);
    }

    //-----------------------------------------
    
    private void calcLength()
    {
        shadowLength = getLengthFromAll();
    }

    //-------------------------------------

    private int getLengthFromAll()
    {
        // Counts this shadow plus every descendant, so a root with two children that each have one
        // child gives 5.
        int length = 0;

        foreach (CCCShadowObject cs in childShadows)
        {
            if (cs != null)
            {
                length += cs.getLengthFromAll();
            }
        }

        return length + 1;
    }

    //-----------------------------------------

    private void calcCenter()
    {
        // The position sums -1 for each linked shadow with a smaller id and +1 for each with a
        // larger one, then adds half the group length times 1.5; for id -1 with one child of id -2
        // and length 2 that is -10.35 + 1.5 = -8.85, negated when RightShadow is set.
        centerPos = getPositionFromAll(id) * 10.35f + 1.5f * shadowLength * 0.5f;
        if(shadowHolder.RightShadow)
        {
            centerPos *= -1;
        }
    }

    //---------------------------------------

    private float getPositionFromAll(int refid)
    {
        float fPos = 0;

        if (id < refid)
        {
            fPos--;
        }

        if (id > refid)
        {
            fPos++;
        }

        foreach (CCCShadowObject cs in childShadows)
        {
            fPos += cs.getPositionFromAll(refid);
        }

        return fPos;
    }
}
