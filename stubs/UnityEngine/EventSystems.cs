// Stand-in for UnityEngine.EventSystems (the engine's UI events, absent here): EventSystem, PointerEventData and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
	/// <summary>The enabled event system. No pointer is simulated.</summary>
	public class EventSystem : MonoBehaviour
	{
		static EventSystem s_Current;

		public static EventSystem current
		{
			get => s_Current;
			set => s_Current = value;
		}

		/// <summary>No pointer or navigation reads the selection here, so it is not kept.</summary>
		public void SetSelectedGameObject(GameObject selected) { }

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
