/// <summary>
/// The game's label component: an NGUI UILabel under the name its prefabs use.
/// </summary>
public class UILabelExt : UILabel
{
}
