/*
 * Keeps timed on-screen notifications in a static priority queue ordered by dispatch time, plus a
 * static list of messages already shown; the first constructor creates both, and all instances
 * share them. The EnqueueMessage overloads turn message types or achievements into title,
 * subtitle, icon and timing, and all of them end in the string overload. Each message first counts
 * down its delay, then its duration. The per-frame ProcessQueue that moves and shows messages is
 * left to subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using CnControls;
using CUDLR;

namespace Briralio {

public class NotificationProvider : Service, IService
{
	protected static ILogger m_Logger = new Logger(Debug.unityLogger);

	protected class Message : System.IComparable<Message>
	{
		public bool hasBeenDisplayed = false;
		SpriteType icon;
		float creationTime;
		public float delay;
		public string message;
		public string subtitle;
		public float duration;

		public Message (string message, string subtitle, SpriteType spriteType, float duration, float delay = 0f)
		{
			this.message = message;
			this.subtitle = subtitle;
			this.duration = duration;
			this.delay = delay;
			icon = spriteType;
			creationTime = Time.time;
		}

		/// <summary>
		/// Each frame's delta reduces delay until it reaches zero, and only then reduces duration,
		/// so a message with delay 2 and duration 5 lasts about 7 seconds in all.
		/// </summary>
		public void Update(float deltaTime)
		{
			if (delay > 0)
				delay -= deltaTime;
			else
				duration -= deltaTime;
		}

		public bool IsReady()
		{
			return (delay <= 0);
		}

		public bool IsFinished()
		{
			return (duration <= 0);
		}

		/// <summary>
		/// DispatchTime changes as delay ticks down; only the head of the queue and the active
		/// messages are updated.
		/// </summary>
		int System.IComparable<Message>.CompareTo(Message other)
		{
			return DispatchTime.CompareTo(other.DispatchTime);
		}

		/// <summary>
		/// creationTime is fixed at construction from scaled time, so this value falls as delay is
		/// spent.
		/// </summary>
		public float DispatchTime { get { return creationTime + delay; } }
		public SpriteType Icon { get { return icon; } }
	}

	protected static PriorityQueue<Message> messageQueue;
	protected static List<Message> activeMessages;

	private const SpriteType DEFAULT_ICON = SpriteType.Acorn;
	private const float BASE_MESSAGE_DURATION = 5f;
	private const string LOG_TAG = "Message Provider";

	public NotificationProvider()
	{
		if (messageQueue == null)
			messageQueue = new PriorityQueue<Message>();

		if (activeMessages == null)
			activeMessages = new List<Message>();
	}

	public override void Cleanup ()
	{
	}

	public void m_Update(float deltaTime)
	{
		this.ProcessQueue(deltaTime);
	}
		
	protected virtual void ProcessQueue(float deltaTime) {}

	public void EnqueueMessage(MessageType messageType, float duration, float delay)
	{
		m_Logger.Log (LOG_TAG, "Message enqueued: " + messageType + "\n" + "  at unscaled time: " + Time.unscaledTime);
		switch (messageType)
		{
		// GameSaved queues nothing.
		case MessageType.GameSaved:
			break;
		case MessageType.SaveDataErased:
			// Uses the default duration and no delay, ignoring the duration and delay passed in.
			this.EnqueueMessage ("Save Data Erased", string.Empty, SpriteType.Floppy);
			break;
		case MessageType.ClassicComplete:
			this.EnqueueMessage ("Classic Mode Completed!", "Unlocked Classic+ Mode!", DEFAULT_ICON, duration, delay);
			break;
		case MessageType.ClassicPlusComplete:
			this.EnqueueMessage ("Classic+ Mode Completed!", "\n Well Done!!!", DEFAULT_ICON, duration, delay);
			break;
		case MessageType.RevengeanceComplete:
			this.EnqueueMessage ("Revengeance Mode Completed!", "\n Well Done!!!", DEFAULT_ICON, duration, delay);
			break;
		default:
			// Any other type is shown with its enum name as the title.
			messageQueue.Enqueue (new Message (messageType.ToString(), string.Empty, DEFAULT_ICON, duration, delay));
			break;
		}
	}

	public void EnqueueMessage(Achievement achievement, float delay = 0f)
	{
		// The title uses rich text tags for color and size, and the duration is always
		// BASE_MESSAGE_DURATION.
		this.EnqueueMessage (
			string.Format("<color=lightblue>{0}</color> <size=28>Unlocked!</size>", achievement.GetName()), 
			achievement.GetDescription (),
			achievement.IconID, BASE_MESSAGE_DURATION, delay);
	}

	public void EnqueueMessage(MessageType messageType, float delay = 0f)
	{
		this.EnqueueMessage (messageType, BASE_MESSAGE_DURATION, delay);
	}

	public void EnqueueMessage(string message, string subtitle, SpriteType icon, float duration = BASE_MESSAGE_DURATION, float delay = 0f)
	{
		m_Logger.Log (LOG_TAG, "Message enqueued: " + message + "\n" + "  at unscaled time: " + Time.unscaledTime);
		messageQueue.Enqueue (new Message (message, subtitle, icon, duration, delay));
	}

	protected virtual void DisplayMessage(int i, Message message)
	{
		// The queue logic checks this flag before moving a ready message into the active list.
		message.hasBeenDisplayed = true;
	}

	protected virtual void HideMessage()
	{
	}
} //class
} //namespace
