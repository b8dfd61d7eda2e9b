// Stand-in for LeanTween: the LeanTweenType easing names the game uses (notUsed and linear run at constant speed).
public enum LeanTweenType
{
	notUsed,
	linear,
	easeOutQuad,
	easeInSine,
	easeOutSine,
	easeInOutSine,
	easeInOutCubic,
	easeSpring
}
