/*
 * Drives one entity's sprite presentation each time its owner calls m_Update. It keeps a child
 * sprite renderer in step with an optional mirrored reflection clone, optional ground and
 * reflection sprite masks and an optional extra renderer. Colour is the default colour multiplied
 * by per-source tints. A two-state machine runs flash and punch-scale effects that ease back to
 * rest. Awake must run first: it caches the colour, scale, material and property block that later
 * reverts return to. It then leaves the component disabled, and toggling `enabled` afterwards
 * switches the sprite and reflection on and off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Briralio
{
	public class Avatar : MonoBehaviour
	{
		private const int DEFAULT_LAYER_ID = 0;
		private const string DEFAULT_LAYER_NAME = "Default";
		private const string REFLECTION_LAYER_NAME = "Reflection/Default";
		
		/// <summary>
		/// Scale, flip and rotation are written to this renderer's own transform, and the
		/// reflection clone is parented to this object, so the renderer needs a transform separate
		/// from the root.
		/// </summary>
		[Header("Graphic MUST be a child")]
		[FormerlySerializedAs("renderer"), SerializeField] private SpriteRenderer spriteRenderer;
		[Header("Ground/Water Mask"), SerializeField] private SpriteMask maskPrefab;
		[SerializeField] private SpriteMask reflectionMaskPrefab;

		[Header("Reflection Ground/Water Mask"), SerializeField] private bool shouldHaveReflection = true;
		[SerializeField] private bool shouldReflectionFlipY = true;
		/// <summary>
		/// Added after the reflection is placed from the entity's Y offset, both at setup and in
		/// every m_Update.
		/// </summary>
		[SerializeField] private Vector3 reflectionPosOffset = Vector3.zero;

		[Header("Additional Renderer"), SerializeField] private SpriteRenderer additionalRendererPrefab;

		/// <summary>
		/// Added to the computed sort order in GetAdditionalSortOrderAdjustments, except for a dead
		/// smashable that sorts behind.
		/// </summary>
		[Space, SerializeField] private int sortingAddition;

		private SpriteMask maskInstance;
		private SpriteMask reflectionMaskInstance;
		private SpriteRenderer reflectionRenderer;
		private SpriteRenderer additionalRenderer;
		
		private Color defaultColor;
		private Color reflectionColor;
		private Color defaultReflectionColor;
		private Color flashColor;
		private Color portraitColor;
		
		private float defaultScaleMultiplier;
		/// <summary>
		/// Seconds elapsed in the current flash; FlashColor and PunchScale reset it to 0 so a
		/// retrigger restarts the effect.
		/// </summary>
		private float lerp;
		private Vector2 punchScale = Vector2.one;
		/// <summary>
		/// Set by UpdateScale; multiplied with the cached scale to give the resting scale.
		/// </summary>
		private float scaleAdjustMultiplier = 1;
		/// <summary>
		/// Scratch block re-read from the renderer before every edit, so values set elsewhere
		/// survive; defaultBlock is the snapshot taken in Awake that the Revert methods copy from.
		/// </summary>
		private MaterialPropertyBlock editBlock;
		private MaterialPropertyBlock defaultBlock;
		private FSM<float> fsm;
		
		private Dictionary<UnityEngine.Renderer, Material> originalMatsLookup = new Dictionary<UnityEngine.Renderer, Material>();
		private Dictionary<object, Vector3> externalScaleLookup;
		
		private Dictionary<object, Color> externalTintLookup;
		/// <summary>
		/// Key 0 is the idle state and key 1 the flash state; the Peek checks compare against these
		/// exact instances.
		/// </summary>
		private Dictionary<int, FSMState<float>> fsmStateLookup;

		/// <summary>
		/// Masks sit 0.1 units below the object's origin.
		/// </summary>
		public const float MASK_OFFSET = -0.1f;
		
		public Entity m_Entity { get; private set; }
		public SpriteRenderer m_SpriteRenderer => spriteRenderer;
		public Color DefaultColor => defaultColor;
		public Color PortraitColor => portraitColor;
		public float DefaultScaleMultiplier => defaultScaleMultiplier;

		/// <summary>
		/// Example: a cached scale of 2 and UpdateScale(0.5) give a resting scale of 1.
		/// </summary>
		private float ScaleMultiplier => defaultScaleMultiplier * scaleAdjustMultiplier;
		
		private void Awake()
		{
			m_Entity = GetComponent<Entity>();
			
			// Create lookups
			externalTintLookup = new Dictionary<object, Color>();
			// Material snapshot used by RevertMaterials.
			originalMatsLookup.Add(spriteRenderer, spriteRenderer.sharedMaterial);
			
			// Setup Material Properties
			defaultBlock = new MaterialPropertyBlock();
			spriteRenderer.GetPropertyBlock(defaultBlock);

			editBlock = new MaterialPropertyBlock();
			spriteRenderer.GetPropertyBlock(editBlock);
			
			// Setup Masks
			SetupMasks();
			
			// Setup FSM
			SetupFSM();
			
			// Setup Reflection
			if (shouldHaveReflection)
			{
				SetupReflections();
			}

			// Cache Colors
			defaultScaleMultiplier = m_SpriteRenderer.transform.localScale.x;
			defaultColor = m_SpriteRenderer.color;

			// Instantiate Extra renderer
			if (additionalRendererPrefab)
			{
				additionalRenderer = Instantiate(additionalRendererPrefab, transform);
			}
			
			// Starts hidden; AddAlpha with a positive amount is one path that re-enables it.
			enabled = false;
		}

		private void OnDestroy()
		{
		}
		
		private void OnEnable()
		{
			spriteRenderer.enabled = true;
			UpdateReflectionEnabled();
		}

		private void OnDisable()
		{
			spriteRenderer.enabled = false;
			UpdateReflectionEnabled();
		}
		
		private void SetupFSM()
		{
			fsm = new FSM<float>();
			fsmStateLookup = new Dictionary<int, FSMState<float>>();
			fsmStateLookup.Add(0, new FSMState<float>(IdleState_Update, null, null));
			fsmStateLookup.Add(1, new FSMState<float>(FlashState_Update, null, null));
			fsm.PushState(fsmStateLookup[0]);
		}
		
		private void SetupMasks()
		{
			if (maskPrefab)
			{
				maskInstance = Instantiate(maskPrefab, transform);
				maskInstance.transform.localPosition = Vector3.up * MASK_OFFSET;
			}

			if (reflectionMaskPrefab)
			{
				reflectionMaskInstance = Instantiate(reflectionMaskPrefab, transform);
				reflectionMaskInstance.transform.localPosition = Vector3.up * MASK_OFFSET;
			}
			
			// Masks stay off unless the stage asks for them always; SetMasksEnabled can change
			// this later.
			SetMasksEnabled(StageManager.ShouldAlwaysUseMasks);
		}

		private void SetupReflections()
		{
			// Instantiate clones the renderer's whole GameObject under this transform, so it
			// copies the sprite, material and scale as they are at this point in Awake.
			reflectionRenderer = Instantiate(m_SpriteRenderer, transform);
			reflectionRenderer.gameObject.layer = Layers.IgnoreRaycast;
			reflectionRenderer.transform.name = "Reflection";

			reflectionRenderer.flipY = shouldReflectionFlipY;
			reflectionRenderer.transform.localPosition += reflectionPosOffset;

			reflectionRenderer.sortingLayerName = REFLECTION_LAYER_NAME;
			
			// Disconnect scale so that it is not affected by the "flip y" scale
			reflectionRenderer.transform.localScale = Vector3.one;
			
			// Starts fully transparent; UpdateReflectionColor sets the real alpha on the first
			// enable or update.
			reflectionColor = new Color(1,1,1,0);
			defaultReflectionColor = Color.white;
		}

		/// <summary>
		/// Order bonus on top of the position-based sort order: 0 with no entity, -1000 for a dead
		/// smashable flagged to sort behind, otherwise sortingAddition plus 10 if an actor has a
		/// last thrower.
		/// </summary>
		private int GetAdditionalSortOrderAdjustments()
		{
			if (!m_Entity)
			{
				return 0;
			}
			
			Smashable smashable = m_Entity as Smashable;
			if (smashable && !smashable.IsAlive && smashable.ShouldSortBehindOnDeath)
			{
				return -1000;
			}
			
			int adjust = sortingAddition;
			
			// Force entities thrown by a player to always sort in front of everything else
			Actor actor = m_Entity as Actor;
			if (actor && actor.lastThrower)
			{
				adjust += 10;
			}

			return adjust;
		}
		
		/// <summary>
		/// Per-frame work: advance the effect state, recompute the sort order on the default layer
		/// only, then bring the reflection and masks into line with that order.
		/// </summary>
		internal void m_Update(float deltaTime)
		{
			fsm.m_Update(deltaTime);

			// Additional Renderer should render behind the avatar
			int sortOrder = spriteRenderer.sortingOrder;
			if (additionalRenderer)
			{
				// Reads the order before this call recomputes it, so the extra renderer uses the
				// previous value minus one.
				additionalRenderer.sortingOrder = sortOrder - 1;
			}
			
			bool isOnDefaultLayer = IsOnDefaultLayer();

			// Calculate the sort order 
			if (isOnDefaultLayer)
			{
				// Non-default layers keep whatever order SetSortingLayer or SetSortingLayerName
				// gave them.
				sortOrder = transform.CalculateSortingOrder() + GetAdditionalSortOrderAdjustments();
				spriteRenderer.sortingOrder = sortOrder;
			}

			if (reflectionRenderer)
			{
				UpdateReflectionEnabled();
				if (isOnDefaultLayer)
				{
					reflectionRenderer.sortingOrder = sortOrder;
				}

				reflectionRenderer.flipX = spriteRenderer.flipX;

				// Keep reflection aligned with physics body
				if (m_Entity)
				{
					// Moving the reflection down by the entity's Y offset mirrors a jump: an
					// entity 0.5 above ground has its reflection 0.5 below.
					reflectionRenderer.transform.localPosition = Vector3.up * -m_Entity.GetYOffset();
					reflectionRenderer.transform.localPosition += reflectionPosOffset;
					reflectionRenderer.transform.localEulerAngles = -spriteRenderer.transform.localEulerAngles;
				}

				if (reflectionMaskInstance)
				{
					// Reflection should always render in front of the ground to ensure proper masking
					reflectionMaskInstance.backSortingOrder = reflectionRenderer.sortingOrder - 2;
					reflectionMaskInstance.frontSortingOrder = reflectionRenderer.sortingOrder + 1;
				}
			}

			// Ground mask should always render in front of the ground to ensure proper masking
			if (maskInstance)
			{
				// Setting both back and front prevents z-shifting issues on platforms that do not support floating point rendering
				maskInstance.backSortingOrder = spriteRenderer.sortingOrder - 2;
				// Example: sprite order 50 gives a mask range of 48 to 51, bracketing the sprite.
				maskInstance.frontSortingOrder = spriteRenderer.sortingOrder + 1;
			}
		}

		private void UpdateReflectionEnabled()
		{
			if (!reflectionRenderer)
			{
				return;
			}
			
			UpdateReflectionColor();
			
			// The reflection shows only while this component is enabled, the entity has entered
			// the stage, the main sprite is enabled and the sprite is on the default layer.
			reflectionRenderer.enabled = enabled && m_Entity.HasEnteredStage && spriteRenderer.enabled && IsOnDefaultLayer();
		}

		private void UpdateReflectionColor()
		{
			if (!m_SpriteRenderer || !reflectionRenderer || !m_Entity)
			{
				return;
			}
			
			// Gradient
			if (reflectionRenderer.transform.localPosition.y > m_SpriteRenderer.transform.localPosition.y + m_Entity.GetHeight())
			{
				// A reflection that has moved above the top of the sprite is hidden.
				reflectionColor.a = 0;
			}
			else
			{
				// Alpha fades with height: Y offset 1 gives 0.7 of the default alpha, and from
				// about 3.33 upward it is 0, since Lerp clamps its factor.
				reflectionColor.a = defaultReflectionColor.a * Mathf.Lerp(1, 0, m_Entity.GetYOffset() * 0.3f);
			}

			reflectionRenderer.color = reflectionColor;
		}
		
		private void IdleState_Update(float deltaTime)
		{
			
		}
		
		/// <summary>
		/// The scale eases from punchScale to rest at three times the speed of the colour, so it
		/// settles after about 0.33 s. The colour tint goes from flashColor to white over 1 s,
		/// after which the tint is dropped and this state popped.
		/// </summary>
		private void FlashState_Update(float deltaTime)
		{
			lerp += deltaTime;
			SetScale(Vector3.Lerp(punchScale, Vector3.one * ScaleMultiplier, 3 * lerp));
			AddColorSource(this, Color.Lerp(flashColor, Color.white, lerp));
			if (lerp >= 1)
			{
				RemoveColorSource(this);
				SetScale(Vector3.one * ScaleMultiplier);
				fsm.PopState(1);
			}
		}
		
		/// <summary>
		/// The reflection shares the sprite, so its visibility and alpha are re-evaluated after
		/// every swap.
		/// </summary>
		internal void UpdateSprite(Sprite sprite)
		{
			spriteRenderer.sprite = sprite;

			if (reflectionRenderer)
			{
				reflectionRenderer.sprite = sprite;
			}
			
			UpdateReflectionEnabled();
		}
		
		/// <summary>
		/// Returning to layer ID 0 re-enables automatic sort-order calculation on the next
		/// m_Update.
		/// </summary>
		internal void ResetSortingLayerID()
		{
			SetSortingLayer(DEFAULT_LAYER_ID);
		}
		
		internal void SetSortingLayerName(string s, int order = 0)
		{
			spriteRenderer.sortingLayerName = s;
			spriteRenderer.sortingOrder = order;
		}

		// Set Layer using ID
		internal void SetSortingLayer(int id, int order = 0)
		{
			// Any ID other than 0 stops automatic ordering in m_Update and hides the reflection.
			spriteRenderer.sortingLayerID = id;
			spriteRenderer.sortingOrder = order;
		}

 		/// <summary>
 		/// This colour becomes the base that UpdateColor multiplies every tint into.
 		/// </summary>
 		public void SetDefaultColor(Color c)
		{
			defaultColor = c;
			portraitColor = c;
			SetColor(c);
		}

		public void SetDefaultColor(Color defaultColor, Color portraitColor)
		{
			this.defaultColor = defaultColor;
			this.portraitColor = portraitColor;
			SetColor(defaultColor);
		}

		/// <summary>
		/// SetColor shows the flash at once; the flash state then replaces it with a tint under
		/// this object's key. The state is pushed only if it is not already on top, so repeated
		/// flashes never stack.
		/// </summary>
		internal void FlashColor(Color c)
		{
			flashColor = c;
			lerp = 0;
			SetColor(c);
			if (fsm.Peek() != fsmStateLookup[1])
			{
				fsm.PushState(fsmStateLookup[1]);
			}
		}

		/// <summary>
		/// Also overwrites the reflection's colour; UpdateReflectionColor later replaces its alpha
		/// from height.
		/// </summary>
		internal void SetColor(Color c)
		{
			m_SpriteRenderer.color = c;
			reflectionColor = c;
			
			if (reflectionRenderer)
			{
				reflectionRenderer.color = reflectionColor;
			}
		}
		
		/// <summary>
		/// One tint per source object: adding again for the same source replaces it, then all tints
		/// are recombined.
		/// </summary>
		internal void AddColorSource(object source, Color color)
		{
			if (externalTintLookup.TryGetValue(source, out var prevColor))
			{
				externalTintLookup[source] = color;
			}
			else
			{
				externalTintLookup.Add(source, color);
			}
			UpdateColor();
		}

		/// <summary>
		/// Returns false and leaves the colour alone when the source had no tint.
		/// </summary>
		internal bool RemoveColorSource(object source)
		{
			if (externalTintLookup.Remove(source))
			{
				UpdateColor();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Untinted sources read as white, so alpha edits on a new source start from alpha 1.
		/// </summary>
		Color GetColor(object source)
		{
			if (externalTintLookup.TryGetValue(source, out var color))
			{
				return color;
			}

			return Color.white;
		}
		internal void SetAlpha(object source, float a)
		{
			Color c = Color.white;
			c.a = a;
			AddColorSource(source, c);
			UpdateColor();
		}
		
		internal void AddAlpha(object source, float a)
		{
			// A positive amount re-enables a hidden avatar, which also turns the sprite back on
			// through OnEnable.
			if (a > 0 && !enabled)
			{
				enabled = true;
			}
			
			Color c = GetColor(source);
			// The check comes before the add, so 0.9 plus 0.2 yields 1.1.
			if (c.a < 1)
			{
				c.a += a;
			}
			AddColorSource(source, c);
		}

		internal void MinusAlpha(object source, float a)
		{
			// From an absent source this starts at 1 and goes down.
			Color c = GetColor(source);
			if (c.a > 0)
			{
				c.a -= a;
			}
			AddColorSource(source, c);
		}

		private void UpdateColor()
		{
			Color c = defaultColor;
			foreach (var v in externalTintLookup)
			{
				
				// Component-wise product: default (1, 0.5, 0.5, 1) with a tint of alpha 0.5 gives
				// (1, 0.5, 0.5, 0.5).
				c *= v.Value;
			}

			SetColor(c);
		}

		internal void PunchScale(float scale, Color c)
		{
			flashColor = c;
			// Example: resting scale 1 and scale 0.2 start the punch at 1.2, which the flash state
			// eases back to 1.
			punchScale = Vector3.one * (ScaleMultiplier + scale);
			lerp = 0;
            SetScale(punchScale);
			if (fsm.Peek() != fsmStateLookup[1])
			{
				fsm.PushState(fsmStateLookup[1]);
			}
		}
		
		internal void SetScale(Vector3 scale)
		{
			m_SpriteRenderer.transform.localScale = scale;
		}

		/// <summary>
		/// Moves the fraction t of the way from the current scale toward a uniform target; repeated
		/// calls approach it gradually.
		/// </summary>
		internal void LerpScale(float target, float t)
		{
			Vector3 scale = Vector3.Lerp(m_SpriteRenderer.transform.localScale, Vector3.one * target, t);
			SetScale(scale);
		}

		internal void UpdateScale(float scale)
		{
			scaleAdjustMultiplier = scale;
			// The reflection copies this scale after Awake reset it to one.
			spriteRenderer.transform.localScale = Vector3.one * ScaleMultiplier;
			if (reflectionRenderer)
			{
				reflectionRenderer.transform.localScale = spriteRenderer.transform.localScale;
			}
		}

		public void SetMaterialColor(string paramName, Color value, float deltaTime)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			// Blends the current value toward the target by the fraction deltaTime per call;
			// Color.Lerp clamps that fraction to 0–1.
			editBlock.SetColor(paramName, Color.Lerp(editBlock.GetColor(paramName), value, deltaTime));
			spriteRenderer.SetPropertyBlock(editBlock);
		}
		
		public void SetMaterialColor(string paramName, Color value)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetColor(paramName, value);
			spriteRenderer.SetPropertyBlock(editBlock);
		}
		
		public void SetMaterialVector(string paramName, Vector4 value)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetVector(paramName, value);
			spriteRenderer.SetPropertyBlock(editBlock);
		}

		/// <summary>
		/// Restores the value captured in Awake and leaves other properties of the block untouched.
		/// </summary>
		public void RevertMaterialColor(string paramName)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetColor(paramName, defaultBlock.GetColor(paramName));
			spriteRenderer.SetPropertyBlock(editBlock);
		}
		
		public void RevertMaterialVector(string paramName)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetVector(paramName, defaultBlock.GetVector(paramName));
			spriteRenderer.SetPropertyBlock(editBlock);
		}
		
		public void RevertMaterialFloat(string paramName)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetFloat(paramName, defaultBlock.GetFloat(paramName));
			spriteRenderer.SetPropertyBlock(editBlock);
		}

		public void SetMaterialFloat(string paramName, float value, float deltaTime)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetFloat(paramName, Mathf.Lerp(editBlock.GetFloat(paramName), value, deltaTime));
			spriteRenderer.SetPropertyBlock(editBlock);
		}

		public void SetMaterialFloat(string paramName, float value)
		{
			spriteRenderer.GetPropertyBlock(editBlock);
			editBlock.SetFloat(paramName, value);
			spriteRenderer.SetPropertyBlock(editBlock);
		}

		/// <summary>
		/// Reading the `material` property gives this renderer its own material instance, so other
		/// renderers sharing the asset are unaffected.
		/// </summary>
		public void SwapShader(Shader shader)
		{
			spriteRenderer.material.shader = shader;
		}

		/// <summary>
		/// Restores the Awake material and its whole property block, discarding every edit made
		/// through the Set methods.
		/// </summary>
		public void RevertMaterials()
		{
			if (originalMatsLookup.TryGetValue(spriteRenderer, out var material))
			{
				spriteRenderer.material = material;
				spriteRenderer.SetPropertyBlock(defaultBlock);
			}
		}
		
		internal void SetMasksEnabled(bool value) 
		{
			if(maskInstance)
			{
				maskInstance.enabled = value;
			}

			if (reflectionMaskInstance)
			{
				reflectionMaskInstance.enabled = value;
			}
		}

		private bool IsOnDefaultLayer()
		{
			return spriteRenderer.sortingLayerID == DEFAULT_LAYER_ID;
		}
	}
}
