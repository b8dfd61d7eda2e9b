/*
 * Easing curve choices; the trailing comments give the sine variants' formulas over a [0..1]
 * input.
 */
using UnityEngine;

public enum EaseType {

	NO_EASE,
	SINE_IN_OUT,
	SINE_CONVEX_10,//[0..1]->[1,0], y=1-sin(x*pi/2)
	SINE_CONVEX_01, //[0..1]->[1,0], y=1-sin(x*pi/2)
	SINE_CONCAVE_10, //[0..1]->[0..1] y=sin(x*pi/2)
	SINE_CONCAVE_01,//[0..1]->[0..1] y=sin(x*pi/2)
	EXP_IN,
	EXP_OUT

}
