/*
 * Empty result type that the results screen assigns to its Result.
 */
using UnityEngine;

internal class CCCMenuGameResultsResult : CLogicResult
{
    public CCCMenuGameResultsResult() : base()
    {
       
    }
}
