/*
 * Drives a shine shader on a renderer's material by packing a center position and an animation
 * phase into the "_Parameters" vector. Each constructor assigns the shader, found by name or
 * passed in, and pushes the first parameters. Each UpdateShader call advances the phase and pushes
 * the vector again, at either a new center or the one stored at construction.
 */
using UnityEngine;

internal class CCCCircularShineShaderHelper
{
    private Shader m_Shader;
    private Renderer m_Renderer;

    private float m_fAnimValue = 0.0f;
    private float m_Speed = 0.03f;

    private Vector3 m_vCenterPos = Vector3.zero;

    public CCCCircularShineShaderHelper(string _ShaderName, CGuiElement _Element) :
        this(_ShaderName, _Element.gameObject.GetComponent<Renderer>(), _Element.transform.position)
    { }

    public CCCCircularShineShaderHelper(Shader _Shader, CGuiElement _Element) :
        this(_Shader, _Element.gameObject.GetComponent<Renderer>(), _Element.transform.position)
    { }

    public CCCCircularShineShaderHelper(string _ShaderName, Renderer _Renderer, Vector3 _CenterPosition)
    {
        if (m_Shader == null)
        {
            m_Shader = Shader.Find(_ShaderName);
        }

        m_Renderer = _Renderer;
        // Unity's Renderer.material gives this renderer its own material instance, so the shader
        // and parameters do not reach other renderers sharing the material.
        m_Renderer.material.shader = m_Shader;
        m_vCenterPos = _CenterPosition;
        m_Renderer.material.SetVector("_Parameters", GetShaderParameters(_CenterPosition));
    }

	public CCCCircularShineShaderHelper(Shader _Shader, Renderer _Renderer, Vector3 _CenterPosition)
	{
        m_Shader = _Shader;

        m_Renderer = _Renderer;
	    m_Renderer.material.shader = m_Shader;
        m_vCenterPos = _CenterPosition;
	    m_Renderer.material.SetVector("_Parameters", GetShaderParameters(_CenterPosition));
    }

    public void UpdateShader(Vector3 _CenterPosition, float _TimeElapsed)
    {
        m_fAnimValue += _TimeElapsed * m_Speed;
        // With the default speed of 0.03, this overload advances the phase by 0.06 per unit of
        // elapsed time, twice the rate of the other overload.
        m_fAnimValue += _TimeElapsed * 0.03f;
        // Keeps the phase in [0, 1) for non-negative elapsed time.
        m_fAnimValue %= 1.0f;
        m_Renderer.material.SetVector("_Parameters", GetShaderParameters(_CenterPosition));
    }

    public void UpdateShader(float _TimeElapsed)
    {
        m_fAnimValue += _TimeElapsed * m_Speed;
        m_fAnimValue %= 1.0f;
        m_Renderer.material.SetVector("_Parameters", GetShaderParameters(m_vCenterPos));
    }

    private Vector4 GetShaderParameters(Vector3 _CenterPosition)
    {
        // The Vector3-to-Vector4 conversion sets w to 0, and the lines below overwrite it.
        Vector4 parameters = _CenterPosition;
        parameters.z = 0.3f;
        // Maps phase 0..1 onto an angle of about pi..3pi. For example, phase 0.5 gives 0.5 * 6.283
        // + 3.1415 = 6.283.
        parameters.w = m_fAnimValue * 3.1415f * 2 + 3.1415f;
		// x is divided by half the virtual resolution width and y by 384, with the sign of y
		// flipped when running in the editor.
		parameters.x = parameters.x / CGuiManager.Instance.GetVirtualResolutionHalf().x; 
		if(CDralaviaAppInfo.IsInEditor())
			parameters.y = parameters.y / -384; 
		else
			parameters.y = parameters.y / 384; 
        return parameters;
    }
}
