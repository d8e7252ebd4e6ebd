// Stand-in for UnityEngine.UI (the engine's UI, absent here): the graphics and widgets the code names; they keep the values set on them.

namespace UnityEngine.UI
{
	/// <summary>Base of the UI graphics: a colour and a material on a RectTransform.</summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		static Material s_DefaultMaterial;

		public Color color { get => m_Color; set => m_Color = value; }

		/// <summary>The material set, or the shared default UI material.</summary>
		public Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				return s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
			}
			set => m_Material = value;
		}
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] int m_FontSize = 14;

		public string text { get => m_Text; set => m_Text = value ?? ""; }
		public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] int m_FillOrigin;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
	}

	public class RawImage : Graphic
	{
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
	}

	public class Scrollbar : MonoBehaviour
	{
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;

		/// <summary>The handle position, 0 to 1.</summary>
		public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
		/// <summary>The handle's share of the bar, 0 to 1.</summary>
		public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
	}

	public class InputField : MonoBehaviour
	{
		[SerializeField] string m_Text = "";

		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class AspectRatioFitter : MonoBehaviour
	{
		public enum AspectMode { WidthControlsHeight = 1 }

		[SerializeField] AspectMode m_AspectMode;

		public AspectMode aspectMode { get => m_AspectMode; set => m_AspectMode = value; }
	}

	/// <summary>Sends pointer events to graphics; no pointer is simulated.</summary>
	public class GraphicRaycaster : MonoBehaviour { }

	public class ScrollRect : MonoBehaviour { }
}
