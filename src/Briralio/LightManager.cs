// UnityEngine
using UnityEngine;
// System
using System;
using System.Collections.Generic;


namespace Briralio
{
	/// Accumulates ambient light affectors and transitions the ambient light towards the current target.
	public class LightManager : Singleton<LightManager>
	{
		/// The target ambient color to transition to
		[SerializeField]
		private Color defaultAmbient = Color.white;

		// ambient affecting lights are stored to allow multiple accurate Affector removals
		private static List<object> affectorKeys = new List<object>();
		/// <summary>
		/// Both collections are static and shared by any LightManager; the key list keeps insertion
		/// order, and the dictionary does not.
		/// </summary>
		private static Dictionary<object, Color> affectorLookup = new Dictionary<object, Color>();

		public LightManager() { } 


		protected override void AwakeSetup()
		{
			EventManager.AddGlobalListener<StageReadyEvent>(HandleStageReady);
			EventManager.AddGlobalListener<AmbientAffectorBeginEvent>(HandleOnAmbientAffectorBegin);
			EventManager.AddGlobalListener<AmbientAffectorEndEvent>(HandleOnAmbientAffectorEnd);
		}

		private void Start()
		{
		}

		protected override void Destroy()
		{
			EventManager.RemoveGlobalListener<StageReadyEvent>(HandleStageReady);
			EventManager.RemoveGlobalListener<AmbientAffectorBeginEvent>(HandleOnAmbientAffectorBegin);
			EventManager.RemoveGlobalListener<AmbientAffectorEndEvent>(HandleOnAmbientAffectorEnd);
		}

		public static void m_Update(float deltaTime)
		{
			instance.UpdateAmbientLight(deltaTime);
		}

		private void UpdateAmbientLight(float deltaTime)
		{
			// Lerping by deltaTime closes a fixed share of the gap each frame, so the light eases
			// toward its target and never lands on it exactly.
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, GetTargetAmbientLight(), deltaTime);
			if (Camera.main)
			{
				Camera.main.backgroundColor = RenderSettings.ambientLight;
			}
		}

		private void HandleOnAmbientAffectorBegin(AmbientAffectorBeginEvent e)
		{
			// prevent double management
			if (affectorKeys.Contains(e.Sender)) { return; }
			// store key and color
			affectorKeys.Add(e.Sender);
			// The duplicate check above keeps Add from throwing on a repeated sender.
			affectorLookup.Add(e.Sender, e.m_Color);
		}

		private void HandleOnAmbientAffectorEnd(GameEvent e) 
		{
			// remove previously stored dependencies
			affectorKeys.Remove(e.Sender);
			// Remove returns false for an unknown sender, so a stray end event does no harm.
			affectorLookup.Remove(e.Sender);
		}

		private void HandleStageReady(StageReadyEvent e)
		{
			// reset transitioning light
			RenderSettings.ambientLight = Color.black;
			// Each stage starts from black and fades up to its target ambient light.
			if (Camera.main)
			{
				Camera.main.backgroundColor = RenderSettings.ambientLight;
			}
		}
			
		private Color GetTargetAmbientLight()
		{
			if (affectorLookup.Count == 0) { return defaultAmbient; }
			// The oldest affector that is still active wins; when it ends, the next oldest takes
			// over.
			return affectorLookup[affectorKeys[0]];
		}
	}
}
