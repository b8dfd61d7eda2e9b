/*
 * Sizes this object's UIWidget to the bounding box of the content widgets that are active in the
 * hierarchy; call Refresh again whenever the content changes.
 */
using UnityEngine;

public class AdjustBoundsToContent : MonoBehaviour {

    public UIWidget[] content;

    UIWidget widget;

    // Use this for initialization
    void Start () {
        Refresh();
    }

    public void Refresh() {
        // The widget is looked up on every call, so Refresh also works if it is called before
        // Start.
        widget = GetComponent<UIWidget>();
        // If no content widget is active, min and max keep their infinite starting values.
        Vector2 min = Vector2.one * float.PositiveInfinity, max = Vector2.one * float.NegativeInfinity;
        foreach (UIWidget w in content)
        {
            if (w.gameObject.activeInHierarchy)
            {
                Vector3[] sides = w.GetSides(transform);
                for (int i = 0; i < sides.Length; i++)
                {
                    sides[i] += transform.position;
                }
                // The code reads index 0 as the left x, 1 as the top y, 2 as the right x and 3 as
                // the bottom y; for example, left edges at -50 and right edges at 70 give a width
                // of 120.
                if (sides[0].x < min.x)
                    min.x = sides[0].x;
                if (sides[3].y < min.y)
                    min.y = sides[3].y;
                if (sides[2].x > max.x)
                    max.x = sides[2].x;
                if (sides[1].y > max.y)
                    max.y = sides[1].y;
            }
        }

        widget.SetDimensions(Mathf.FloorToInt(max.x - min.x), Mathf.FloorToInt(max.y - min.y));
    }
}
