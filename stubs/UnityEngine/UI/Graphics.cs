// Stand-in for UnityEngine.UI graphics and layout (Graphic, Image, RawImage, Text, Shadow, Outline, LayoutGroup, LayoutRebuilder) and UnityEngine's Canvas, CanvasGroup, RectTransformUtility.
using UnityEngine.EventSystems;

namespace UnityEngine {
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour {
		[SerializeField] Camera m_WorldCamera;
		public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
	}

	public sealed class CanvasGroup : Behaviour {
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}

	public static class RectTransformUtility {
		/// <summary>Screen-space overlay: the screen point taken into the rectangle's local space.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			// This stub ignores the camera argument and always returns true; Unity casts a ray
			// through the camera when one is given and returns false when that ray misses the
			// rectangle's plane.
			localPoint = rect.InverseTransformPoint(screenPoint);
			return true;
		}
	}
}

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour {
		static Material defaultMaterial;
		[SerializeField] Material m_Material;
		[SerializeField] Color m_Color = Color.white;

		/// <summary>
		/// Only stores the colour; Unity's setter also marks the graphic's vertices for a redraw.
		/// </summary>
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>The graphic's own material, else the default UI material shared by all graphics.</summary>
		public virtual Material material {
			get {
				if (m_Material != null) return m_Material;
				if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("UI/Default"));
				return defaultMaterial;
			}
			set { m_Material = value; }
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic { }

	public class Text : Graphic {
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Shadow : UIBehaviour {
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
	}

	public class Outline : Shadow { }

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup {
		[SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
	}

	/// <summary>No layout is computed: rebuilds do nothing.</summary>
	public class LayoutRebuilder {
		public static void MarkLayoutForRebuild(RectTransform rect) { }
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
