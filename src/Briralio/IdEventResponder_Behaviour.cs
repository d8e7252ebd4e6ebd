/*
 * Listens for global IdEvent messages and, when an event's ID equals id, sets every listed
 * Behaviour's enabled flag to shouldEnable; repeated matches give the same result.
 */
using UnityEngine;

namespace Briralio
{
	public class IdEventResponder_Behaviour : MonoBehaviour
	{
		[SerializeField]
		private string id;

		[SerializeField, Space]
		private Behaviour[] behaviours;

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

		private void SetEnabledStatus()
		{
			for (int i = 0; i < behaviours.Length; i++)
			{
				behaviours[i].enabled = shouldEnable;
			}
		}

		private void HandleEventDelegate(IdEvent e)
		{
			if (e.ID == id)
			{
				SetEnabledStatus();
			}
		}

		/// <summary>
		/// Strips surrounding spaces from id and uppercases it in the editor; the match against
		/// e.ID is exact, so only an ID in that form matches.
		/// </summary>
		private void OnValidate()
		{
			id = id.Trim(new[] { ' ' });
			id = id.ToUpper();
		}
	}
}
