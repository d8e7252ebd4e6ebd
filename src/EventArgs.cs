/*
 * Event arguments carrying one value of type T, replaceable through SetValue.
 */
using System;

[Serializable]
public class EventArgs<T> : EventArgs
{
	public EventArgs() { }
	public EventArgs(T value) { this.Value = value; }

	public void SetValue(T newValue)
	{
		this.Value = newValue;
	}

	public T Value { get; private set; }
}
