/*
 * Holds one delegate of type T, checked by the static constructor to be a delegate type, and
 * builds multicast chains with System.Delegate.Combine and Remove. The + and - operators return
 * new wrappers and leave the left operand as it was, while Add and Remove change this instance in
 * place. Valid and the static IsValid tell callers whether SystemDelegate, Invoke or fire hold
 * anything to call.
 */
using System;
using System.Collections.Generic;

public class CDralaviaGenericDelegate<T>
    where T : class
{
    /// <summary>
    /// Null means no handlers are attached.
    /// </summary>
    private T m_Delegate;

    public T SystemDelegate
    {
        get { return m_Delegate; }
    }

    public T Invoke
    {
        get { return m_Delegate; }
    }

    public T fire
    {
        get { return m_Delegate; }
    }

    public bool Valid
    {
        get { return m_Delegate != null; }
    }

    static CDralaviaGenericDelegate()
    {
        // Runs once per closed type T, so a non-delegate T surfaces as a
        // TypeInitializationException the first time that type is used.
        if (!typeof(T).IsSubclassOf(typeof(System.Delegate)))
        {
            throw new System.ArgumentException(typeof(T).FullName + " is used in CDralaviaGenericDelegate but is not typeof delegate!");
        }
    }

    public CDralaviaGenericDelegate(T deleg)
    {
        m_Delegate = deleg;
    }

    public CDralaviaGenericDelegate()
    {
    }

    public void Clear()
    {
        m_Delegate = null;
    }

    public static CDralaviaGenericDelegate<T> operator+(CDralaviaGenericDelegate<T> lhs, T del)
    {
        // A null left operand counts as empty, so `w += h` works on an unassigned field.
        if (lhs == null)
        {
            lhs = new CDralaviaGenericDelegate<T>();
        }

        T new_delegate = System.Delegate.Combine(lhs.m_Delegate as System.Delegate, del as System.Delegate) as T;
        return new CDralaviaGenericDelegate<T>(new_delegate);
    }

    public static CDralaviaGenericDelegate<T> operator-(CDralaviaGenericDelegate<T> lhs, T del)
    {
        if (lhs == null)
        {
            // Removing from a null wrapper yields null rather than an empty wrapper.
            return null;
        }
        T new_delegate = System.Delegate.Remove(lhs.m_Delegate as System.Delegate, del as System.Delegate) as T;
        if (new_delegate != null)
        {
            if ((new_delegate as System.Delegate).GetInvocationList().Length == 0)
            {
                new_delegate = null;
            }
        }
        return new CDralaviaGenericDelegate<T>(new_delegate);   
    }

    /// <summary>
    /// Checks whether or not this CDralaviaGenericDelegate contains the passed in delegate
    /// </summary>
    /// <param name="deleg"></param>
    /// <returns></returns>
    public bool Contains(T deleg)
    {
        System.Delegate del_to_find = deleg as System.Delegate;

        if (Valid)
        {
            foreach (System.Delegate invocation_list in (m_Delegate as System.Delegate).GetInvocationList())
            {
                // Delegate equality compares target and method, so a separately created delegate
                // to the same method on the same object still matches.
                if (invocation_list == del_to_find)
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds to this CDralaviaGenericDelegate's list of delegates
    /// </summary>
    /// <param name="deleg"></param>
    public void Add(T deleg)
    {
        m_Delegate = System.Delegate.Combine(m_Delegate as System.Delegate, deleg as System.Delegate) as T;
    }

    /// <summary>
    /// Removes the passed in delegate from this CDralaviaGenericDelegate's list of delegates
    /// </summary>
    /// <param name="deleg"></param>
    public void Remove(T deleg)
    {
        // If deleg was added twice, only its last occurrence is removed; removing the only handler
        // leaves null, so Valid turns false.
        m_Delegate = System.Delegate.Remove(m_Delegate as System.Delegate, deleg as System.Delegate) as T;
    }

    /// <summary>
    /// Checks if the CDralaviaGenericDelegate is not null and isValid
    /// </summary>
    /// <param name="wrapper"></param>
    /// <returns></returns>
    public static bool IsValid(CDralaviaGenericDelegate<T> wrapper)
    {
        return (wrapper != null) && wrapper.Valid;
    }
}
