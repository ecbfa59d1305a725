/*
 * Carries the finished fight into the results screen through OnParams.
 */
using UnityEngine;

internal class CCCMenuGameResultsParams : CLogicParams
{
    public CCCBaseFight m_Fight;

    public CCCMenuGameResultsParams(CCCBaseFight fight) : base()
    {
        m_Fight = fight;
    }
}
