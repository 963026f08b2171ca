/*
 * Clamps the content RectTransform's offsets every frame. A negative offsetMax.x resets both
 * offsets to zero. An offsetMax.x above (numberOfButtons − 1) × buttonSize, which is 80 with the
 * defaults, sets offsetMax to (0, that limit) and offsetMin to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollView : MonoBehaviour
{
    public RectTransform cont;
    int buttonSize = 80;
    public int numberOfButtons = 2;

    void Update()
    {
        if (cont.offsetMax.x < 0)
        {
            cont.offsetMax = new Vector2(0, 0);
            cont.offsetMin = new Vector2(0, 0);
        }

        if (cont.offsetMax.x > numberOfButtons * buttonSize - buttonSize)
        {
            cont.offsetMax = new Vector2(0, numberOfButtons * buttonSize - buttonSize);
            cont.offsetMin = new Vector2(0, 0);
        }
    }
}
