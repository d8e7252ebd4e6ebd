/// <summary>
/// A Task delegate can hold any method that takes no arguments and returns nothing.
/// </summary>
public delegate void Task();
