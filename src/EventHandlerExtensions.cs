/*
 * Raises EventHandler delegates without a null check at the call site: each Fire overload invokes
 * the handler only when it is non-null and reports whether it ran. The shorter overloads pass a
 * null sender, and the one without arguments passes EventArgs.Empty.
 */
using System;


public static class EventHandlerExtensions
{

	public static Boolean Fire(this EventHandler eh, Object sender, EventArgs args)
	{
		if (eh != null)
		{
			eh(sender, args);
			return true;
		}

		return false;
	}

	public static Boolean Fire<T>(this EventHandler<T> eh, object sender, T args) where T : EventArgs
	{
		if (eh != null)
		{
			eh(sender, args);
			return true;
		}

		return false;
	}

	public static Boolean Fire(this EventHandler eh, EventArgs args)
	{
		return Fire(eh, null, args);
	}

	public static Boolean Fire<T>(this EventHandler<T> eh, T args)
		where T : EventArgs
	{
		return Fire<T>(eh, null, args);
	}

	public static Boolean Fire(this EventHandler eh)
	{
		return Fire(eh, System.EventArgs.Empty);
	}

}
