// Stand-in for 2D Toolkit (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dAnimatedSprite, tk2dSpriteCollectionData,
// tk2dTextMesh): the components keep their state (sprite, colour, scale, text, playing) and draw nothing.
// A text mesh's text is what the screen shows; its font is a fixed cell per character.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string[] spriteNames = new string[0];

	public int GetSpriteIdByName(string _Name) { return Array.IndexOf(spriteNames, _Name); }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public bool IsCloned;

	public Renderer Renderer { get { return GetComponent<Renderer>(); } }

	// Like a collection would: an unknown name leaves the sprite as it is.
	public bool SetSprite(string _Name)
	{
		int id = Collection != null ? Collection.GetSpriteIdByName(_Name) : -1;
		if (id < 0) { Debug.LogError("tk2d: no sprite " + _Name + " in collection"); return false; }
		spriteId = id;
		return true;
	}

	// The sprites are made for the camera they are shown with: one texel per pixel is unit scale, mirroring kept.
	public void MakePixelPerfect() { scale = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), Mathf.Sign(scale.z)); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dAnimatedSprite : tk2dSprite
{
	bool m_Playing, m_Paused;

	public bool Playing { get { return m_Playing && !m_Paused; } }
	public void Play() { m_Playing = true; m_Paused = false; }
	public void Stop() { m_Playing = false; m_Paused = false; }
	public void Pause() { m_Paused = true; }
	public void StopAndResetFrame() { Stop(); }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.UpperLeft;
	public float charWidth = 16, lineHeight = 32;

	public void Commit() { }

	public Vector2 GetMeshDimensionsForString(string _Text, bool _Scaled)
	{
		string[] lines = (_Text ?? "").Split('\n');
		int cols = 0;
		foreach (string l in lines) cols = Math.Max(cols, l.Length);
		Vector2 size = new Vector2(cols * charWidth, lines.Length * lineHeight);
		return _Scaled ? new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y)) : size;
	}

	// Where a cursor after the last character sits, from the text's origin.
	public Vector2 LastCursorPos
	{
		get
		{
			string[] lines = (text ?? "").Split('\n');
			return new Vector2(lines[lines.Length - 1].Length * charWidth * scale.x, -(lines.Length - 1) * lineHeight * scale.y);
		}
	}

	// The text starts at the upper left of the mesh.
	public Vector3 AnchorOffset { get { return Vector3.zero; } }

	// Characters the font has no glyph for: control characters and those outside the basic plane.
	public bool StringContainsInvalidCharacters()
	{
		foreach (char c in text ?? "") if (char.IsControl(c) && c != '\n' || char.IsSurrogate(c)) return true;
		return false;
	}
}
