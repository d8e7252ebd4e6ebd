/*
 * Listens for global IdEvents and, when one carries this id, sets every listed renderer's enabled
 * state to shouldEnable; the listener is registered from Start until the object is destroyed.
 */
using UnityEngine;

namespace Briralio
{
	public class IdEventResponder_Renderer : MonoBehaviour
	{
		[SerializeField]
		private string id;

		[SerializeField, Space]
		private Renderer[] renderers;

		[SerializeField]
		private bool shouldEnable;

		private void Start()
		{
			EventManager.AddGlobalListener<IdEvent>(HandleEventDelegate);
		}

		private void OnDestroy()
		{
			EventManager.RemoveGlobalListener<IdEvent>(HandleEventDelegate);
		}

		private void SetVisibility()
		{
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = shouldEnable;
			}
		}

		private void HandleEventDelegate(IdEvent e)
		{
			if (e.ID == id)
			{
				SetVisibility();
			}
		}

		/// <summary>
		/// Strips leading and trailing spaces and upper-cases the id in the editor, since
		/// HandleEventDelegate compares ids exactly.
		/// </summary>
		private void OnValidate()
		{
			id = id.Trim(new[] { ' ' });
			id = id.ToUpper();
		}
	}
}
