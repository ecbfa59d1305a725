using System.Collections.Generic;

/// <summary>
/// Warpper für die Klass LinkedList um im HashSetTest performancevergleiche zu haben
/// </summary>
public class CDralaviaLinkedList< T > : LinkedList< T >
{
}
