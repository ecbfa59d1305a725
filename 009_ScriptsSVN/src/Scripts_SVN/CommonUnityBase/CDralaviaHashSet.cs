using System.Collections.Generic;


/// <summary>
/// Erbt von HashSet um in den Tests die Performance vergleichen zu können.
/// </summary>
public class CDralaviaHashSet< T > : Dralavia.Collections.Generic.HashSet< T >
{
}
