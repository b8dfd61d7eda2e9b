/*
 * Shadow shapes (rectangle, circle, square, gradient), each in hard, medium and soft.
 */
using UnityEngine;

public enum ShadowType
{
	rectangleHard,
	rectangleMedium,
	rectangleSoft,
	circleHard,
	circleMedium,
	circleSoft,
	squareHard,
	squareMedium,
	squareSoft,
	gradientHard,
	gradientMedium,
	gradientSoft
}
