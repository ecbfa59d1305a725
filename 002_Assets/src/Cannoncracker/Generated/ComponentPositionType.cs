/*
 * Where a component sits: on a left, right or double-sided end sprite, or in the middle.
 */
using UnityEngine;

public enum ComponentPositionType
{
	EndLeftSidedSprite,
	EndRightSidedSprite,
	EndDoubleSidedSprite,
	Middle
};
