/*
 * Builds a map with two named screens and a tab for each, whose look swaps between a normal and a
 * highlight sprite, then checks that the default tab starts highlighted and returns to its normal
 * sprite after the other tab is tapped.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The top bar's tabs as the map shows its screens.</summary>
	public class TopBarTests : MenuTest
	{
		// A top-bar tab left for another screen goes back to its normal icon (TopBarChange
		// deselected by UIMap.ShowNode).
		[Fact]
		public void TopBarTabLeftShowsItsNormalIconAgain()
		{
			UIMap map = Ui<UIMap>("UI Root");
			UIMapButton[] tabs = new UIMapButton[2];
			// Index i pairs each node, its view and its tab by one name.
			string[] views = { "mainScreen", "overview" };
			for (int i = 0; i < 2; i++)
			{
				UINode node = Child(map, views[i], typeof(UINode)).GetComponent<UINode>();
				node.view = Child(node, views[i] + "View");
				node.view.SetActive(false);
				tabs[i] = Ui<UIMapButton>("Button - " + views[i], map);
				tabs[i].viewName = views[i];
				TopBarChange look = Child(tabs[i], "look", typeof(TopBarChange)).GetComponent<TopBarChange>();
				look.normal = Child(look, "normal", typeof(UISprite)).GetComponent<UISprite>();
				look.highlight = Child(look, "highlight", typeof(UISprite)).GetComponent<UISprite>();
				// Highlights start off, so the first asserts see only what the map sets.
				look.highlight.enabled = false;
				tabs[i].selectable = look;
			}
			map.defaultDefaultView = "mainScreen";
			Activate(map);
			Engine.Step();
			TopBarChange main = (TopBarChange)tabs[0].selectable;
			Assert.True(main.highlight.enabled);
			Assert.False(main.normal.enabled);

			Tap(tabs[1]);
			Engine.Step();
			Assert.True(tabs[1].selected);
			Assert.False(main.highlight.enabled);
			Assert.True(main.normal.enabled);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
