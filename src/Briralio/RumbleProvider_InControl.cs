/*
 * Drives InControl devices from the base rumble state on each update. m_Update first runs the base
 * update, which lowers the global strength and queues one pending Rumbler. It then checks every
 * rumbler against each player's position and keeps the strongest values per device. Last, it
 * vibrates every connected device with the largest of the global, device-specific and positional
 * strengths. Rumble with a non-negative id adds a device-specific strength with its own falloff.
 * EnqueueRumble writes into the base class's static ring buffer and merges requests that land
 * close together.
 */
using InControl;
using UnityEngine;
using System.Collections.Generic;

namespace Briralio
{
    /**
    * RumbleProvider_InControl
    *
    * @desc InControl specialized rumble handling
    **/
  public class RumbleProvider_InControl : RumbleProvider
  {
    #region Fields
    /// <summary>
    /// Per-device strength and falloff seconds. AddDevice is the only writer and fills both maps
    /// together, so every device in rumbleLookup also has a falloff.
    /// </summary>
    private Dictionary<InputDevice, float> rumbleLookup;
    private Dictionary<InputDevice, float> rumbleFalloffLookup;
    /// <summary>
    /// Rebuilt each update: x holds the strongest left value and y the strongest right value per
    /// device.
    /// </summary>
    private Dictionary<InputDevice, Vector2> positionalRumbles = new Dictionary<InputDevice, Vector2>();
    #endregion

    #region Constructor
    public RumbleProvider_InControl() : base()
    {
      rumbleLookup = new Dictionary<InputDevice, float>();
      rumbleFalloffLookup = new Dictionary<InputDevice, float>();
    }
    #endregion

    #region Update
    public override void m_Update(float unscaledDeltaTime)
    {
      // Base update
      base.m_Update(unscaledDeltaTime);

      PlayerProvider playerProvider = ServiceLocator<PlayerProvider>.GetService();
      positionalRumbles.Clear();

      // Process rumblers
      for (int i = rumblerQueue.Count - 1; i >= 0; --i)
      {
        // Iterating backwards lets RemoveAt drop finished rumblers without skipping the next one.
        bool remove = rumblerQueue[i].Process(unscaledDeltaTime);

        // Player relative rumble handling
        foreach (var playerInfo in playerProvider.Players)
        {
          var player = playerInfo.m_Player;
          if (!player)
          {
            continue;
          }
          InputHandler_InControl input = player.m_InputHandler as InputHandler_InControl;
          InputDevice activeDevice = input.Device;
          float left = rumblerQueue[i].GetLeftStrength(player.Position);
          float right = rumblerQueue[i].GetRightStrength(player.Position);
          Vector2 strength;
          positionalRumbles.TryGetValue(activeDevice, out strength);
          // Keeps per-device maxima so overlapping rumblers don't undercut each other; the device
          // pass below vibrates again with these combined values.
          positionalRumbles[activeDevice] = new Vector2(Mathf.Max(strength.x, left), Mathf.Max(strength.y, right));
          activeDevice.Vibrate(left, right);
        }


        // Remove the rumbler after its done
        if (remove)
        {
          rumblerQueue.RemoveAt(i);
        }
      }

      // Globals
      foreach (InputDevice device in InControl.InputManager.Devices)
      {
        Vector2 positional;
        // Devices with no positional entry get (0, 0).
        positionalRumbles.TryGetValue(device, out positional);
        // Specific rumble handling
        if (rumbleLookup.ContainsKey(device))
        {
          // Falloff management
          if (rumbleLookup[device] > float.Epsilon)
          {
            // Device strength decays like the global one: 0.8 with falloff 0.5 loses 2 per second.
            // The global falloff is only a fallback, because AddDevice fills both maps.
            float falloff = (rumbleFalloffLookup.ContainsKey(device) ? rumbleFalloffLookup[device] : globalRumbleFalloff);
            rumbleLookup[device] -= unscaledDeltaTime / falloff;
          }
          // A device never vibrates weaker than the global strength or its positional rumble.
          float specific = Mathf.Max(globalRumbles, rumbleLookup[device]);
          device.Vibrate(Mathf.Max(specific, positional.x), Mathf.Max(specific, positional.y));
        }
        else
        {
          // Global handling
          device.Vibrate(Mathf.Max(globalRumbles, positional.x), Mathf.Max(globalRumbles, positional.y));
        }
      }

    }

    #endregion

    #region Public Methods  
    public override void EnqueueRumble(Vector2 position, float magnitude, float duration)
    {
      // Requests with no strength or no duration are dropped before the buffer is touched.
      if (magnitude <= float.Epsilon || duration <= float.Epsilon)
      {
        return;
      }

      // Walks the waiting entries from head to tail. A request within about 0.32 units (squared
      // distance under 0.1) of one merges into it, keeping the larger magnitude and averaging the
      // durations. So 0.4 for 1 s plus 0.6 for 0.5 s becomes 0.6 for 0.75 s.
      for (int i = head; i != tail; i = (i + 1) % MAX_PENDING)
      {
        var closeToOther = Mathf.Abs((pending[i].position - position).sqrMagnitude) < .1f;

        if (closeToOther)
        {
          pending[i].magnitude = Mathf.Max(magnitude, pending[i].magnitude);
          pending[i].duration = (duration + pending[i].duration) * 0.5f;
          return;
        }
      }

      // One slot stays empty to tell full from empty; when the buffer is full the request is
      // dropped.
      int nextIndex = (tail + 1) % MAX_PENDING;
      if (nextIndex == head)
      {
        // This means its full, fail
        return;
      }

      pending[tail].magnitude = magnitude;
      pending[tail].duration = duration;
      pending[tail].position = position;
      tail = (tail + 1) % MAX_PENDING;
    }

    public override void Rumble(int inputId, float magnitude, float duration = 1f)
    {
      if (inputId < 0)
      {
        // Global rumble handling
        base.Rumble(inputId, magnitude, duration);
      }
      else
      {
        // The device-specific strength is clamped to 0–1, unlike on the global path.
        magnitude = Mathf.Clamp01(magnitude * globalRumbleMultiplier);

        // Specific device rumble
        for (int i = 0; i < InControl.InputManager.Devices.Count; ++i)
        {
          if (i == inputId)
          {
            AddDevice(InControl.InputManager.Devices[i], magnitude, duration);
            break;
          }
        }
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Merges with any existing entry: the strength takes the maximum. The falloff is clamped to
    /// 0.25–1 s and keeps the longest value seen, so a later, shorter rumble does not shorten it.
    /// </summary>
    private void AddDevice(InputDevice device, float magnitude, float duration = 1f)
    {
      float value;
      if (rumbleLookup.TryGetValue(device, out value))
      {
        rumbleLookup[device] = Mathf.Max(magnitude, rumbleLookup[device]);
      }
      else
      {
        rumbleLookup.Add(device, magnitude);
      }

      duration = Mathf.Clamp(duration, .25f, 1f);
      if (rumbleFalloffLookup.TryGetValue(device, out value))
      {
        rumbleFalloffLookup[device] = Mathf.Max(duration, rumbleFalloffLookup[device]);
      }
      else
      {
        rumbleFalloffLookup.Add(device, duration);
      }
    }
    #endregion
  }
}
