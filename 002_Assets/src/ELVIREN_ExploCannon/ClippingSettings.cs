/*
 * Turns a visible GUI rectangle into a vector for scissoring shaders. It applies that vector to
 * the renderers under a GameObject, switching their shaders to scissored variants, and also tests
 * whether a GUI element overlaps the rectangle. The scissored shaders are looked up by name once
 * and cached in static fields that every instance shares. The constructor returns early when
 * CGuiManager.Instance is null, leaving the rect zero and the shaders unresolved.
 */
using System;
using UnityEngine;

public class CClippingSettings
{
	public CClippingSettings(Rect _VisibleRect)
	{
		if (CGuiManager.Instance == null)
		{
			return;
		}
		this.m_VisibleRect = _VisibleRect;
		Vector2 referenceSize = new Vector2(512f, 384f);
		CClippingSettings settings = this;
		Vector4 shaderRect = default(Vector4);
		settings.m_ShaderRect = shaderRect;
		// x and y hold xMin and xMax divided by 512 and by the x correction factor; z and w hold
		// yMin and yMax divided by 384. For a rect with x 128..384, y 96..288 and factor 1, the
		// vector is (0.25, 0.75, 0.25, 0.75).
		this.m_ShaderRect.x = _VisibleRect.xMin / referenceSize.x;
		this.m_ShaderRect.y = _VisibleRect.xMax / referenceSize.x;
		this.m_ShaderRect.x = this.m_ShaderRect.x / CGuiManager.Instance.CorrectionFactor.x;
		this.m_ShaderRect.y = this.m_ShaderRect.y / CGuiManager.Instance.CorrectionFactor.x;
		if (CDralaviaAppInfo.IsInEditor())
		{
			// In the editor the y bounds are negated and swapped, giving (-0.75, -0.25) for the
			// same example.
			this.m_ShaderRect.z = -_VisibleRect.yMax / referenceSize.y;
			this.m_ShaderRect.w = -_VisibleRect.yMin / referenceSize.y;
		}
		else
		{
			this.m_ShaderRect.z = _VisibleRect.yMin / referenceSize.y;
			this.m_ShaderRect.w = _VisibleRect.yMax / referenceSize.y;
		}
		this.ConfigureShader(ref CClippingSettings.s_ShaderBlendVertexColor, "dralavia/ScissoredBlendVertexColor");
		this.ConfigureShader(ref CClippingSettings.s_ShaderPremulVertexColor, "dralavia/ScissoredPremulVertexColor");
		this.ConfigureShader(ref CClippingSettings.s_ShaderTextShader2Colors, "dralavia/ScissoredBlendShader2Colors");
		this.ConfigureShader(ref CClippingSettings.s_ShaderTextShaderRemoveOutline, "dralavia/ScissoredTextShaderRemoveOutline");
		this.ConfigureShader(ref CClippingSettings.s_ShaderPackedTextMeshOutlineRemoved, "dralavia/ScissoredPackedTextMeshOutlineRemoved");
		this.ConfigureShader(ref CClippingSettings.s_ShaderPackedTextMeshOutlined, "dralavia/ScissoredPackedTextMeshOutlined");
	}

	public void Apply(GameObject _Target)
	{
		if (_Target != null)
		{
			// Renderers without a material or shader are skipped. The first name fragment that
			// matches decides, and shaders matching none are left alone.
			Renderer[] renderers = _Target.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in renderers)
			{
				if (!(renderer.sharedMaterial == null) && !(renderer.sharedMaterial.shader == null))
				{
					if (renderer.sharedMaterial.shader.name.Contains("BlendVertexColor"))
					{
						// Reading renderer.material gives each renderer its own material instance,
						// so the shared material used by other objects keeps its shader.
						renderer.material.shader = CClippingSettings.s_ShaderBlendVertexColor;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
					else if (renderer.sharedMaterial.shader.name.Contains("PremulVertexColor"))
					{
						renderer.material.shader = CClippingSettings.s_ShaderBlendVertexColor;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
					else if (renderer.sharedMaterial.shader.name.Contains("BlendShader2Colors"))
					{
						renderer.material.shader = CClippingSettings.s_ShaderTextShader2Colors;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
					else if (renderer.sharedMaterial.shader.name.Contains("PackedTextMeshOutlineRemoved"))
					{
						renderer.material.shader = CClippingSettings.s_ShaderPackedTextMeshOutlineRemoved;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
					else if (renderer.sharedMaterial.shader.name.Contains("PackedTextMeshOutlined"))
					{
						renderer.material.shader = CClippingSettings.s_ShaderPackedTextMeshOutlined;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
					else if (renderer.sharedMaterial.shader.name.Contains("TextShaderRemoveOutline"))
					{
						renderer.material.shader = CClippingSettings.s_ShaderTextShaderRemoveOutline;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
					else if (renderer.sharedMaterial.shader.name.Contains("CrackShader"))
					{
						renderer.material.shader = CClippingSettings.s_ShaderPremulVertexColor;
						renderer.material.SetVector("_ScissorRect", this.m_ShaderRect);
					}
				}
			}
		}
	}

	public bool CheckElementVisible(CGuiElement _Element)
	{
		if (_Element != null)
		{
			Vector3 relativeAnchor = _Element.GetRelativeAnchor();
			Transform elementTransform = _Element.transform;
			Vector3 elementPosition = relativeAnchor + elementTransform.position;
			float minX = elementPosition.x - _Element.Size.x * 0.5f;
			float minY = elementPosition.y - _Element.Size.y * 0.5f;
			float maxX = minX + _Element.Size.x;
			float maxY = minY + _Element.Size.y;
			// The element is centred on its anchor plus position. Bounds are inclusive: it counts
			// as visible when at least one x edge and one y edge lie in the rect. For a rect
			// spanning x 0..100, an element from -20 to 10 passes on x.
			if ((minX >= this.m_VisibleRect.xMin && minX <= this.m_VisibleRect.xMax) || (maxX >= this.m_VisibleRect.xMin && maxX <= this.m_VisibleRect.xMax))
			{
				if ((minY >= this.m_VisibleRect.yMin && minY <= this.m_VisibleRect.yMax) || (maxY >= this.m_VisibleRect.yMin && maxY <= this.m_VisibleRect.yMax))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ConfigureShader(ref Shader _Shader, string _ShaderName)
	{
		// Shader.Find runs only while the cached shader is null, so a missing shader is looked up
		// and logged again on every construction.
		if (_Shader == null)
		{
			_Shader = Shader.Find(_ShaderName);
		}
		if (_Shader == null)
		{
			CDralaviaDebug.LogError("Could not find shader! (" + _ShaderName + ")", CDralaviaLogType.EncyrptedObbDownload);
		}
	}

	private static Shader s_ShaderBlendVertexColor;

	private static Shader s_ShaderPremulVertexColor;

	private static Shader s_ShaderTextShader2Colors;

	private static Shader s_ShaderTextShaderRemoveOutline;

	private static Shader s_ShaderPackedTextMeshOutlineRemoved;

	private static Shader s_ShaderPackedTextMeshOutlined;

	private Vector4 m_ShaderRect;

	private Rect m_VisibleRect;
}
