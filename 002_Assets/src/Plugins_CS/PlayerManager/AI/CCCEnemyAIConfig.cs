/*
 * Builds the fixed tuning values one enemy AI uses for a single match at a given level. Some
 * values are hard-coded constants. The others come from the first editable AI parameter record for
 * a key, and that record's growth curve is evaluated at the level. The curve is linear,
 * exponential or logarithmic, and the result is clamped to the record's minimum and maximum. The
 * constructor assigns Level before any lookup, because GetValue reads Level to place the value on
 * the curve.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/** 
 * Contains configuration parameters for the AI.
 * These parameters are constant over one match.
 * */
public class CCCEnemyAIConfig
{
	public float AngleStepSize;
    public float BuffMinLevel;
    public float SpecialFunctionCatapultDist;
    public float SpecialFunctionFireDist;

    public int TrajectoryNumSteps;

	public float ActionTimer;
	public float IntelligenceTimer;
	public float ResetPrioTimer;
    public float GliderWindTimer;
    public float ShotDelayTimer;
    public float CheckSpecialFunctionTimer;
    public float BuffTimer;

	// ---------------------------------------------------------
	// Intelligence of the AI:
	// The AI's intelligence can be increased over 20 rounds
	// from the start to the maximum value.
	// In very round the intelligence is impoved as follows:
	// intelligence = ((IntelligenceFactor-1) * intelligence + 1)/IntelligenceFactor
	// Best possible value is 1;
	// A common value is IntelligenceFactor = 1.1
	public float IntelligenceStartValue;
	public float WeaponPrecisionStartValue;
	public float GlobalPrecisionStartValue;
	public float IntelligenceFactor;
	public float WeaponPrecisionFactor;
	public float GlobalPrecisionFactor;

	public float AngleRandomTotal;
	public float PowerRandomFactor;
	public float GlobalPrecisionCount;
	public float WeaponPrecisionCount;
    public float SpecialFunctionProbability;
	public float MissedTargetPrioFactor;

    public int BuffCount;
    public float BuffProbability;

    public int Level;

	/// <summary>
	/// Level must stay the first assignment, because every GetValueByKey call below evaluates its
	/// curve at Level.
	/// </summary>
	public CCCEnemyAIConfig(int level) {
        Level = level;

        AngleStepSize = 2.5f;
        BuffMinLevel = 5;

        SpecialFunctionCatapultDist = 2000;
        SpecialFunctionFireDist = 900;

        TrajectoryNumSteps = 17;

		ActionTimer = GetValueByKey(CCCAIParam.Action_Timer);
        IntelligenceTimer = 5;
        ResetPrioTimer = 15;
        GliderWindTimer = 30;
        ShotDelayTimer = 1;
        CheckSpecialFunctionTimer = 0.05f;
		BuffTimer = GetValueByKey(CCCAIParam.BuffTimer);

		IntelligenceStartValue = GetValueByKey(CCCAIParam.Intelligence_Factor);
		WeaponPrecisionStartValue = GetValueByKey(CCCAIParam.Weapon_Precision_Factor);
		GlobalPrecisionStartValue = GetValueByKey(CCCAIParam.Global_Precision_Factor);
		IntelligenceFactor = GetValueByKey(CCCAIParam.Intelligence_Improvement);
		WeaponPrecisionFactor = GetValueByKey(CCCAIParam.Weapon_Precision_Improvement);
		GlobalPrecisionFactor = GetValueByKey(CCCAIParam.Global_Precision_Improvement);

		AngleRandomTotal = 25;
		PowerRandomFactor = 0.9f;
		GlobalPrecisionCount = 2;
		WeaponPrecisionCount = 3;
		SpecialFunctionProbability = GetValueByKey(CCCAIParam.SpecialFunctionProbability);
		MissedTargetPrioFactor = 0.5f;

        // The float is truncated toward zero by the cast, so a curve value of 2.7 gives 2 buff
        // activations.
        BuffCount = (int)GetValueByKey(CCCAIParam.BuffCount);
        BuffProbability = GetValueByKey(CCCAIParam.BuffProbability);
	}

	/// <summary>
	/// Only the first record for the key is used. A missing key yields 0 directly, and that 0
	/// bypasses the min and max clamp in GetValue.
	/// </summary>
	private float GetValueByKey(CCCAIParam key) {
		IList<CCCEditableAiParam> list = CCCEditableAiParam.Manager.GetByKey(key);

		if (list == null || list.Count == 0)
        {
			return 0;
		}

		CCCEditableAiParam param = list[0];

		return GetValue(param.GrowthType, param.Level1Value, param.Level50Value, param.Minimum, param.Maximum);
	}

	private float GetValue(CCCAIParamType type, float level1, float level50, float min, float max) {
		// Any growth type other than the three handled below keeps this value of 1, which is still
		// clamped.
		float res = 1;

		if (type == CCCAIParamType.Linear)
        {
			// Linear builds the line through level 1 and level 50. With level1 = 1 and level50 =
			// 50, m = 1 and n = 0, so Level 10 gives 10.
			float m = (level50 - level1) / 49;
			float n = level1 - m;

			res = m * Level + n;
		}
        else if(type == CCCAIParamType.Exponential)
        {
			// Exponential chooses a and b so that a*b^1 = level1 and a*b^50 = level50. For
			// example, level1 = 2 and level50 = 2 give b = 1 and a = 2, so every level gives 2.
			float b = Mathf.Pow(level50 / level1, 1.0f / 49);
			float a = level1 / b;

			res = a * Mathf.Pow(b, Level);
		}
        else if(type == CCCAIParamType.Logarithmical)
        {
			// Logarithmic chooses a and b so that a*log10(b*1) = level1 and a*log10(b*50) =
			// level50. Both conditions reduce to a = (level50 - level1) / log10(50).
			float b =  Mathf.Pow(10, (level1 * Mathf.Log10(50))/(level50-level1));
			float a = level1 / Mathf.Log10(b);

			res = a * Mathf.Log10(b * Level);
		}

		// The clamp applies Min before Max, so if min exceeds max the result is min.
		return Mathf.Max(Mathf.Min(res, max), min);
	}
}
