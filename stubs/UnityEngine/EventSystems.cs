// Stand-in for UnityEngine.EventSystems (the engine's UI events, absent here): EventSystem, PointerEventData and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
	/// <summary>The enabled event system; keeps the selected object. No pointer is simulated.</summary>
	public class EventSystem : MonoBehaviour
	{
		static EventSystem s_Current;

		public static EventSystem current
		{
			get => s_Current;
			set => s_Current = value;
		}

		internal GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		void OnEnable()
		{
			if (s_Current == null) s_Current = this;
		}

		void OnDisable()
		{
			if (s_Current == this) s_Current = null;
		}
	}

	public class PointerEventData
	{
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
