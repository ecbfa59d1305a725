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
		Vector2 vector = new Vector2(512f, 384f);
		CClippingSettings cclippingSettings = this;
		Vector4 shaderRect = default(Vector4);
		cclippingSettings.m_ShaderRect = shaderRect;
		this.m_ShaderRect.x = _VisibleRect.xMin / vector.x;
		this.m_ShaderRect.y = _VisibleRect.xMax / vector.x;
		this.m_ShaderRect.x = this.m_ShaderRect.x / CGuiManager.Instance.CorrectionFactor.x;
		this.m_ShaderRect.y = this.m_ShaderRect.y / CGuiManager.Instance.CorrectionFactor.x;
		if (CDralaviaAppInfo.IsInEditor())
		{
			this.m_ShaderRect.z = -_VisibleRect.yMax / vector.y;
			this.m_ShaderRect.w = -_VisibleRect.yMin / vector.y;
		}
		else
		{
			this.m_ShaderRect.z = _VisibleRect.yMin / vector.y;
			this.m_ShaderRect.w = _VisibleRect.yMax / vector.y;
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
			Renderer[] componentsInChildren = _Target.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in componentsInChildren)
			{
				if (!(renderer.sharedMaterial == null) && !(renderer.sharedMaterial.shader == null))
				{
					if (renderer.sharedMaterial.shader.name.Contains("BlendVertexColor"))
					{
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
			Transform transform = _Element.transform;
			Vector3 vector = relativeAnchor + transform.position;
			float num = vector.x - _Element.Size.x * 0.5f;
			float num2 = vector.y - _Element.Size.y * 0.5f;
			float num3 = num + _Element.Size.x;
			float num4 = num2 + _Element.Size.y;
			if ((num >= this.m_VisibleRect.xMin && num <= this.m_VisibleRect.xMax) || (num3 >= this.m_VisibleRect.xMin && num3 <= this.m_VisibleRect.xMax))
			{
				if ((num2 >= this.m_VisibleRect.yMin && num2 <= this.m_VisibleRect.yMax) || (num4 >= this.m_VisibleRect.yMin && num4 <= this.m_VisibleRect.yMax))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ConfigureShader(ref Shader _Shader, string _ShaderName)
	{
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
