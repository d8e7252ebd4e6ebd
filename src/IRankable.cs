/*
 * Rankable items expose a name and integer points and can be compared with one another.
 */
using System;
public interface IRankable : IComparable<IRankable>
{
    string Name { get; }
    int Points { get; }
}
