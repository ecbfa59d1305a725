/*
 * Keeps one lazily created T per type argument, built with its parameterless constructor on the
 * first GetInstance or CreateSingleton call.
 */
using System;

public class CSingleton<T> where T : class , new()
{
    protected static T instance;
    public static T GetInstance()
    {
        if (instance == null)
        {
            CreateInstance();
        }
        return instance;
    }

    static void CreateInstance()
    {
        if (instance == null)
        {
            instance = Activator.CreateInstance<T>();
        }
    }

    public static void CreateSingleton()
    {
        CreateInstance();
    }
}
