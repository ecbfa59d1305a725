/*
 * Supplies shared text materials and one text shader through static getters. Each getter loads its
 * asset on first access and keeps it in a static field, so later calls reuse the same instance. A
 * getter whose load returns null leaves its field null, and the next call tries the load again.
 * Because the fields are static, every caller shares and sees the same objects, including any
 * property changes made to a returned material.
 */
using UnityEngine;

public class CCCGlobalMaterials 
{
    /// <summary>
    /// Every cache field starts null and is set only by its own getter, on first successful load.
    /// </summary>
    static Material s_BlackTextMaterial = null;
    static Material s_YellowTextMaterial = null;
    static Material s_YellowTextMaterialOutlined = null;
    static Material s_GreenTextMaterial = null;
    static Material s_GreenTextMaterialOutlined = null;
    static Material s_GreyTextMaterial = null;
    static Material s_GreyTextMaterialOutlined = null;
    static Material s_RedTextMaterialOutlined = null;

    /// <summary>
    /// Channels given as 0–255 byte values are divided by 255 into Unity's 0–1 float range, e.g.
    /// 212/255 ≈ 0.831; alpha is left at its default of 1.
    /// </summary>
    static Color s_TextColorYellow = new Color(249.0f / 255.0f, 212.0f / 255.0f, 6.0f / 255.0f);

    static Shader s_BlackTextShader = null;

    public static Material BlackTextMaterial
    {
        get
        {
            // Unity overrides == for engine objects, so a material that has been destroyed also
            // compares equal to null here and is loaded again.
            if (s_BlackTextMaterial == null)
            {
                // The `as` cast yields null when the asset at this path is missing or is not a
                // Material, so the getter then returns null and retries on the next call.
                s_BlackTextMaterial = Resources.Load("Font/Fontmaterial_RionSans_outline_removed", typeof(Material)) as Material;
            }
            return s_BlackTextMaterial;
        }
    }

    public static Material YellowTextMaterial
    {
        get
        {
            if (s_YellowTextMaterial == null)
            {
                s_YellowTextMaterial = Resources.Load("Font/Fontmaterial_RionSans_outline_removed_yellow", typeof(Material)) as Material;
            }
            return s_YellowTextMaterial;
        }
    }

    public static Material YellowTextMaterialOutlined
    {
        get
        {
            if (s_YellowTextMaterialOutlined == null)
            {
                s_YellowTextMaterialOutlined = Resources.Load("Font/Fontmaterial_RionSans_yellow", typeof(Material)) as Material;
            }
            return s_YellowTextMaterialOutlined;
        }
    }

    public static Material GreenTextMaterial
    {
        get
        {
            if (s_GreenTextMaterial == null)
            {
                s_GreenTextMaterial = Resources.Load("Font/Fontmaterial_RionSans_outline_removed_green", typeof(Material)) as Material;
            }
            return s_GreenTextMaterial;
        }
    }

    public static Material GreenTextMaterialOutlined
    {
        get
        {
            if (s_GreenTextMaterialOutlined == null)
            {
                s_GreenTextMaterialOutlined = Resources.Load("Font/Fontmaterial_RionSans_green", typeof(Material)) as Material;
            }
            return s_GreenTextMaterialOutlined;
        }
    }

    public static Material GreyTextMaterial
    {
        get
        {
            if (s_GreyTextMaterial == null)
            {
                s_GreyTextMaterial = Resources.Load("Font/Fontmaterial_RionSans_outline_removed_grey", typeof(Material)) as Material;
            }
            return s_GreyTextMaterial;
        }
    }

    
    public static Material GreyTextMaterialOutlined
    {
        get
        {
            if (s_GreyTextMaterialOutlined == null)
            {
                s_GreyTextMaterialOutlined = Resources.Load("Font/Fontmaterial_RionSans_grey", typeof(Material)) as Material;
            }
            return s_GreyTextMaterialOutlined;
        }
    }

    public static Material RedTextMaterialOutlined
    {
        get
        {
            if (s_RedTextMaterialOutlined == null)
            {
                s_RedTextMaterialOutlined = Resources.Load("Font/Fontmaterial_RionSans_red", typeof(Material)) as Material;
            }
            return s_RedTextMaterialOutlined;
        }
    }

    /// <summary>
    /// Color is a struct, so callers receive a copy; changing it does not alter the shared yellow.
    /// </summary>
    public static Color TextColorYellow
    {
        get
        {
            return s_TextColorYellow;
        }
    }

    public static Shader BlackTextShader
    {
        get
        {
            if(s_BlackTextShader == null)
            {
                // Shader.Find looks the shader up by name and returns null when none is available,
                // in which case the next access searches again.
                s_BlackTextShader = Shader.Find("dralavia/TextShader_InverseMul");
            }
            return s_BlackTextShader;
        }
    }
}
