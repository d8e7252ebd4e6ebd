/*
 * Runs the notification flow against a HUD prefab loaded from Resources and kept across scenes,
 * and queues completion messages when a game ends. Each frame it refreshes the HUD slots from the
 * active list. It then examines only the head of the queue, so at most one ready message is
 * promoted per frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Briralio {

public class NotificationProvider_Standard : NotificationProvider {
	private HUDNotificationQueue hud;

	private const float MESSAGE_DELAY = 8.5f;
	private const float MESSAGE_DURATION = 10f;
	private const string PATH = "Asset Holders/HUD Message Queue Holder";
	private const string LOG_TAG = "Message Provider_Standard";
	private const string GO_NAME = "Message Provider_Standard";

	public NotificationProvider_Standard()
	{
		EventManager.AddGlobalListener<GameCompleteEvent>(HandleGameComplete);

		Holder<HUDNotificationQueue> prefabHolder = Resources.Load<Holder<HUDNotificationQueue>> (PATH);
		hud = UnityEngine.Object.Instantiate (prefabHolder.m_Class);
		UnityEngine.Object.DontDestroyOnLoad (hud.gameObject);
	}

	public override void Cleanup ()
	{
		EventManager.RemoveGlobalListener<GameCompleteEvent>(HandleGameComplete);
		UnityEngine.Object.Destroy(hud.gameObject);
	}

	protected override void ProcessQueue(float deltaTime)
	{
		// Descending order means removing entry i shifts only entries already handled this frame;
		// active messages beyond maxNotifications are neither shown nor ticked.
		for (int i = hud.maxNotifications - 1; i >= 0; --i)
		{
			if (i >= activeMessages.Count)
			{
				hud.HideMessage (i);
			}
			else
			{
				Message message = activeMessages [i];
				if (message.IsFinished ())
				{
					hud.HideMessage (i);
					activeMessages.Remove (message);
				}
				else
				{
					DisplayMessage (i, message);
					message.Update (deltaTime);
				}
			}
		}
		if (messageQueue.Count > 0)
		{
			Message message = messageQueue.Peek ();
			// A finished head is dropped and a ready one moves to the active list; otherwise only
			// the head's delay ticks, so messages behind it wait.
			if (message.IsFinished ())
			{
				messageQueue.Dequeue ();
			}
			else if (message.IsReady() && !message.hasBeenDisplayed)
			{
				activeMessages.Add (messageQueue.Dequeue ());
			}
			else
			{
				message.Update (deltaTime);
			}
		}
	}

	protected override void DisplayMessage(int i, Message message)
	{
		base.DisplayMessage (i, message);
		hud.Display (i, message.message, message.subtitle, message.Icon);
	}

	protected override void HideMessage()
	{
		base.HideMessage ();
		hud.HideMessage ();
	}

	private void HandleGameComplete(GameCompleteEvent e)
	{
		switch (GameManager.m_GameMode) {
		case GameMode.Classic:
			// Shows for 10 s after an 8.5 s delay; modes other than Classic and Classic+ get no
			// message.
			EnqueueMessage (MessageType.ClassicComplete, MESSAGE_DURATION, MESSAGE_DELAY);
			break;
		case GameMode.ClassicPlus:
			EnqueueMessage (MessageType.ClassicPlusComplete, MESSAGE_DURATION, MESSAGE_DELAY);
			break;
		default:
			break;
		}
	}
} //class
} //namespace
