/*
 * Declares an empty class that has no fields or methods.
 */
using UnityEngine;

public class CCCMessageReceiver
{
}
