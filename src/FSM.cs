using System.Collections.Generic;

/// <summary>
/// A stack of FSMState: only the top state updates. Pushing runs the new state's Enter and popping
/// runs the popped state's Exit; the state underneath gets no callback and simply updates again.
/// </summary>
public class FSM<T>
{
    private readonly Stack<FSMState<T>> states = new Stack<FSMState<T>>();

    public int StateCount { get { return states.Count; } }

    /// <summary>
    /// Returns null when the stack is empty.
    /// </summary>
    public FSMState<T> Peek()
    {
        return states.Count > 0 ? states.Peek() : null;
    }

    public void PushState(FSMState<T> state)
    {
        states.Push(state);
        state.Enter();
    }

    /// <summary>
    /// Pops up to count states, top first; popping an empty stack does nothing.
    /// </summary>
    public void PopState(int count = 1)
    {
        for (; count > 0 && states.Count > 0; count--)
        {
            states.Pop().Exit();
        }
    }

    public void m_Update(T arg0)
    {
        if (states.Count > 0) { states.Peek().m_Update(arg0); }
    }
}
