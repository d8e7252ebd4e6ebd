using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// keys and values are parallel lists, so keys[i] pairs with values[i]. Both must change together,
/// and Count goes by keys.
/// </summary>
public abstract class DictionaryDatabase<TEnum, T> : ScriptableObject, IEnumerable where TEnum : struct where T : Object
{
    public List<TEnum> keys;

    public List<T> values;

    public int Count
    {
        get
        {
            return keys.Count;
        }
    }

    public T this[int index]
    {
        get
        {
            return values[index];
        }
    }

    public IEnumerator GetEnumerator()
    {
        return values.GetEnumerator();
    }

    public void Add(TEnum newKey, T newValue)
    {
        // An existing key has its value replaced rather than being added twice.
        if (keys.Contains(newKey))
        {
            values[GetIndexOfKey(newKey)] = newValue;
            return;
        }
        keys.Add(newKey);
        values.Add(newValue);
    }

    public void Remove(TEnum newKey)
    {
        if (!keys.Contains(newKey))
            return;

        // The value's index is taken while the key is still present, so the value goes first.
        values.RemoveAt(GetIndexOfKey(newKey));
        keys.Remove(newKey);
    }

    public virtual bool HasKey(TEnum key)
    {
        for (int i = 0; i < keys.Count; ++i)
        {
            if (keys[i].Equals(key))
                return true;
        }
        return false;
    }

    public virtual int GetIndexOfKey(TEnum key)
    {
        for (int i = 0; i < keys.Count; ++i)
        {
            if (keys[i].Equals(key))
                return i;
        }
        // -1 means the key is absent.
        return -1;
    }

    //Returns whether or not the value assets contains an element
    public bool HasElement(T test)
    {
        return values.Contains(test);
    }

    //Returns whether or not the database contains a value at a certain key
    //If there is no element there, it's false
    public bool HasElementAt(TEnum key)
    {
        if (!HasKey(key))
            return false;

        int foundKeyIndex = GetIndexOfKey(key);

        // Also false when values is shorter than keys or the paired value is null.
        return foundKeyIndex > -1 && values != null && values.Count > foundKeyIndex && values[foundKeyIndex] != null;
    }

    //Gets a random element in the database and returns the value
    public T GetRandomElement()
    {
        // The upper bound is exclusive. An empty list still yields index 0 and throws.
        return values[Random.Range(0, values.Count)];
    }

    //Given an key, returns the value in the database
    public T GetElementAt(TEnum key)
    {
        return !HasElementAt(key) ? null : values[GetIndexOfKey(key)];
    }

    public Object[] ObjectValues { get { return values.ToArray(); } }
    public Object GetObjectValueAt(int i)
    {
        return values[i];
    }
    //Gets a random key in the database and returns the key
    public TEnum GetRandomKey()
    {
        return keys[Random.Range(0, keys.Count)];
    }

    public TEnum GetKeyAt(int i)
    {
        return keys[i];
    }

    public T GetElementAtIndex(int i)
    {
        return values[i];
    }

    //Gets a value of a passed value
    public T GetElement(T value)
    {
        // Returns the argument itself when it is stored, otherwise null.
        return !HasElement(value) ? null : value;
    }
}
