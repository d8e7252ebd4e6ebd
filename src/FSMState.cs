/*
 * Wraps optional update, enter and exit delegates in a state object, and each call runs its
 * delegate only when it is set. The generic form passes one argument to update, while enter and
 * exit stay argument-less.
 */
using System;

public class FSMState
{
    public System.Action update;
    public System.Action enter;
    public System.Action exit;
    /// <summary>
    /// Only update has no default, but it may still be null, in which case m_Update does nothing.
    /// </summary>
    public FSMState(Action update, Action enter = null, Action exit = null)
    {
        this.update = update;
        this.enter = enter;
        this.exit = exit;
    }
    public void m_Update()
    {
        if (this.update != null)
        {
            this.update();
        }
    }
    public void Enter()
    {
        if (this.enter != null)
        {
            this.enter();
        }
    }
    public void Exit()
    {
        if (this.exit != null)
        {
            this.exit();
        }
    }
}
/// <summary>
/// Same as FSMState, except that the value given to m_Update is passed on to the update delegate.
/// </summary>
public class FSMState<T>
{
    public System.Action<T> update;
    public System.Action enter;
    public System.Action exit;
    public FSMState(Action<T> update, Action enter = null, Action exit = null)
    {
        this.update = update;
        this.enter = enter;
        this.exit = exit;
    }
    public void m_Update(T arg0)
    {
        if (this.update != null)
        {
            this.update(arg0);
        }
    }
    public void Enter()
    {
        if (this.enter != null)
        {
            this.enter();
        }
    }
    public void Exit()
    {
        if (this.exit != null)
        {
            this.exit();
        }
    }
}
