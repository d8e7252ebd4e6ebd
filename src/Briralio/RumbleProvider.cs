/*
 * Turns rumble requests into shared strength values that subclasses send to devices. Camera-shake
 * events and Rumble calls raise one global strength, and m_Update lowers it over time. Positional
 * requests wait in a static ring buffer that a subclass's EnqueueRumble fills. Each m_Update call
 * turns one of them into a Rumbler, which fades its own left and right motor strengths. The
 * multiplier, level and queue are static, so every instance shares them. The listener added in the
 * constructor is removed again in Cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Briralio
{
  /**
  * RumbleProvider
  *
  * @desc Base Rumble Handling, this is a dummy service, it takes in a rumble call, and just alerts the listener
  **/
  public class RumbleProvider : Service
  {
    #region Struct and inner classes
    /// <summary>
    /// One positional request waiting in the ring buffer; as a struct it is edited in place through
    /// pending[i].
    /// </summary>
    protected struct PlayMessage
    {
      public Vector2 position;
      public float magnitude;
      public float duration;

      public PlayMessage(Vector2 position, float magnitude, float duration)
      {
        this.position = position;
        this.magnitude = magnitude;
        this.duration = duration;
      }
    }
    #endregion
    #region Fields
    // Static fields
    protected static int rumbleLevel;
    /// <summary>
    /// User setting from 0 to 1, written by SetRumble01; Rumble and HandlePositionalRumble scale
    /// every magnitude by it, so 0 gives no strength.
    /// </summary>
    protected static float globalRumbleMultiplier;
    /// <summary>
    /// Ring-buffer indices: head is the next entry to play and tail the next free slot. head ==
    /// tail means empty, and one slot stays free, so at most MAX_PENDING - 1 (15) requests wait.
    /// </summary>
    protected static int head;
    protected static int tail;
    protected static PlayMessage[] pending = new PlayMessage[MAX_PENDING];

    // Protected Fields
    protected List<Rumbler> rumblerQueue = new List<Rumbler>();

    // Private Fields
    private const int LEVELS = 10;

    // Constants
    protected const int MAX_PENDING = 16;

    // Protected Properties
    protected float globalRumbles { get; private set; }
    /// <summary>
    /// globalRumbles is the current global strength and globalRumbleFalloff the seconds it takes to
    /// drop by 1.0. Rumble keeps the falloff between 0.25 and 1, and m_Update resets it to 0 once
    /// the strength runs out.
    /// </summary>
    protected float globalRumbleFalloff { get; private set; }
    #endregion

    #region Constructor
    public RumbleProvider()
    {
      // Removed again in Cleanup, so the two calls must stay paired.
      EventManager.AddGlobalListener<CameraShakeEvent>(HandleCameraShakeEvent);
    }
    #endregion

    #region Event Management
    private void HandleCameraShakeEvent(CameraShakeEvent e)
    {
      if (!e.ShouldRumble)
      {
        return;
      }

      // Shake magnitude is scaled by 100 and clamped, so 0.004 gives 0.4 and anything from 0.01 up
      // gives full strength; inputId -1 selects the global path.
      Rumble(-1, Mathf.Clamp(e.Magnitude * 100f, 0f, 1f), e.Duration);
    }
    #endregion

    #region Update

    public virtual void m_Update(float unscaledDeltaTime)
    {
      // Linear decay: strength 0.8 with falloff 0.5 drops by 2 per second and reaches zero after
      // 0.4 s. The check also skips the division once the falloff has been reset to 0.
      if (globalRumbles > float.Epsilon)
      {
        globalRumbles -= unscaledDeltaTime / globalRumbleFalloff;
        // A finished rumble no longer lengthens the next one.
        if (globalRumbles <= float.Epsilon) globalRumbleFalloff = 0f;
      }

      if (head == tail)
      {
        return;
      }

      // Only one pending request becomes a Rumbler per call, so a burst of requests starts over
      // consecutive updates; head then wraps to reuse the fixed array.
      HandlePositionalRumble(
        pending[head].position,
        pending[head].magnitude,
        pending[head].duration
      );

      head = (head + 1) % MAX_PENDING;
    }
    #endregion

    #region Cleanup
    public override void Cleanup()
    {
      EventManager.RemoveGlobalListener<CameraShakeEvent>(HandleCameraShakeEvent);
    }
    #endregion

    #region Rumble Logic
    private void HandlePositionalRumble(Vector2 pos, float magnitude, float duration)
    {

      // Positional requests become screen-relative rumblers scaled by the user multiplier;
      // subclasses drive devices from rumblerQueue.
      rumblerQueue.Add(new ScreenRelativeRumbler(pos, magnitude * globalRumbleMultiplier, duration));
    }
    #endregion

    #region Protected Members
    /// <summary>
    /// Keeps the stronger of the current and new strength and the longer falloff, then clamps the
    /// falloff to 0.25–1 s, so a duration of 3 becomes 1 and 0.1 becomes 0.25. The magnitude itself
    /// is not clamped here.
    /// </summary>
    public virtual void Rumble(int inputId, float magnitude, float duration = 1f)
    {
      magnitude *= globalRumbleMultiplier;

      globalRumbles = Mathf.Max(globalRumbles, magnitude);
      globalRumbleFalloff = Mathf.Max(duration, globalRumbleFalloff);
      globalRumbleFalloff = Mathf.Clamp(globalRumbleFalloff, .25f, 1f);
    }

    /// <summary>
    /// Empty here; the subclass writes into the static ring buffer.
    /// </summary>
    public virtual void EnqueueRumble(Vector2 position, float magnitude, float duration)
    {
    }
    #endregion

    #region Public Static Accessors
    /// <summary>
    /// Stores the clamped multiplier and rounds the level up: 0.35 gives level 4, which GetRumble01
    /// then reports as 0.4.
    /// </summary>
    public void SetRumble01(float value01)
    {
      globalRumbleMultiplier = Mathf.Clamp01(value01);

      rumbleLevel = Mathf.CeilToInt(globalRumbleMultiplier * LEVELS);
    }

    public void SetRumbleLevel(int level)
    {
      SetRumble01(level / ((float)LEVELS));
    }

    /// <summary>
    /// Cycles through the eleven levels 0–10, wrapping 10 to 0; PreviousRumbleLevel wraps 0 back to
    /// 10.
    /// </summary>
    public void NextRumbleLevel()
    {
      rumbleLevel += 1;
      if (rumbleLevel > LEVELS)
      {
        rumbleLevel = 0;
      }

      SetRumbleLevel(rumbleLevel);
    }

    public void PreviousRumbleLevel()
    {
      rumbleLevel -= 1;
      if (rumbleLevel < 0)
      {
        rumbleLevel = LEVELS;
      }

      SetRumbleLevel(rumbleLevel);
    }

    public int GetRumbleLevel()
    {
      return rumbleLevel;
    }

    public float GetRumble01()
    {
      return rumbleLevel / (float)LEVELS;
    }
    #endregion

    #region Rumbler
    // A rumble sequence
    protected class Rumbler
    {
      // Fields
      public Vector2 position;
      /// <summary>
      /// rumble is the current strength read by the Get*Strength methods. magnitude is the peak,
      /// twice the 0–1 input, and timer counts down from duration.
      /// </summary>
      public float rumble;
      public float duration;
      protected float magnitude;
      protected float timer;

      protected const float MAG_MULTIPLIER = 2f;
      protected const float DIST_MULTIPLIER = .5f;

      // Constructor
      public Rumbler(Vector2 pos, float magnitude01, float duration)
      {
        position = pos;
        magnitude = magnitude01 * MAG_MULTIPLIER;
        this.duration = duration;
        // Reads the already doubled field, so a new rumbler is at full peak before its first
        // Process call.
        rumble = magnitude;
        timer = duration;
      }

      // Update
      public bool Process(float delta)
      {
        // Returns true when finished. On the call where the timer runs out it still returns false,
        // with rumble at 0, and it returns true on the next call.
        if (timer < float.Epsilon || rumble < float.Epsilon)
        {
          rumble = 0f;
          timer = 0f;
          return true;
        }

        timer -= delta;
        // Quadratic fade of the remaining fraction: peak 1 with duration 1 gives 1 × 0.5² = 0.25
        // after 0.5 s.
        rumble = (magnitude) * GetTimer01(2);
        return false;
      }

      // Base interface
      public virtual float GetRightStrength(Vector2 listener)
      {
        return 0f;
      }
      public virtual float GetLeftStrength(Vector2 listener)
      {
        return 0f;
      }

      // Gets the remaining time as 0-1, raised to a power
      public float GetTimer01(int exp = 2)
      {
        return Mathf.Pow(Mathf.Clamp01(timer / duration), exp);
      }
    }

    protected class ScreenRelativeRumbler : Rumbler
    {
      const float BOTH_MOTOR_MULTIPLIER_01 = .75f;
      const float MAX_PAN = 1f;

      public ScreenRelativeRumbler(Vector2 pos, float magnitude01, float duration) : base(pos, magnitude01, duration) { }

      /// <summary>
      /// Maps a world x to -1 at the left screen edge through 1 at the right edge, using the camera
      /// viewport at the camera's height. With no camera the pan is 0, the centre.
      /// </summary>
      private float GetPan(float xPos)
      {
        float panPos = 0f;

        if (GameCamera.m_Camera)
        {
          Vector3 posScreenPos = GameCamera.m_Camera.WorldToViewportPoint(new Vector3(xPos, GameCamera.Position.y, GameCamera.m_Camera.nearClipPlane));
          panPos = (posScreenPos.x * 2.0f) - 1.0f;
        }

        panPos = Mathf.Max(Mathf.Min(1f, panPos), -1f);

        return panPos;
      }

      public override float GetLeftStrength(Vector2 listener)
      {
        float panPos = Mathf.Clamp(GetPan(position.x), -1f, 1f);

        // Left motor is full at the left edge (|−1−1| × 0.75 = 1.5, clamped to 1), 0.75 at centre
        // and 0 at the right edge; the listener argument is not used.
        float sign = Mathf.Abs(panPos - 1f);
        return Mathf.Clamp01(sign * BOTH_MOTOR_MULTIPLIER_01) * rumble;
      }

      public override float GetRightStrength(Vector2 listener)
      {
        float panPos = Mathf.Clamp(GetPan(position.x), -1f, 1f);

        // Mirror of the left side: 0 at the left edge, 0.75 at centre, 1 at the right edge.
        float sign = Mathf.Clamp01((1f + panPos) * BOTH_MOTOR_MULTIPLIER_01);
        return sign * rumble;
      }
    }

    protected class PositionRelativeRumbler : Rumbler
    {
      public PositionRelativeRumbler(Vector2 pos, float magnitude01, float duration) : base(pos, magnitude01, duration) { }

      public override float GetRightStrength(Vector2 listener)
      {
        // Pans on the listener's horizontal offset from the source, clamped to ±1 and halved, and
        // divides by half the distance once that exceeds 1. Offset 4 gives pan 0.5 and divisor 2,
        // so right = 0.5 × rumble / 2 = 0.25 × rumble.
        float panPos = Mathf.Clamp(listener.x - position.x, -1f, 1f);
        panPos *= DIST_MULTIPLIER;

        float denom = Mathf.Max(1f, Mathf.Abs(listener.x - position.x) * DIST_MULTIPLIER);

        float sign = Mathf.Abs(panPos - 1f);
        return Mathf.Clamp01(sign) * rumble / denom;
      }

      public override float GetLeftStrength(Vector2 listener)
      {
        float panPos = Mathf.Clamp(listener.x - position.x, -1f, 1f);
        panPos *= DIST_MULTIPLIER;

        float denom = Mathf.Max(1f, Mathf.Abs(listener.x - position.x) * DIST_MULTIPLIER);

        // The same offset 4 gives left = clamp01(1.5) × rumble / 2 = 0.5 × rumble; at zero offset
        // both sides get the full rumble.
        return Mathf.Clamp01(1f + panPos) * rumble / denom;
      }
    }
    #endregion
  }
}
