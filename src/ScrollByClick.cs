/*
 * Pages an NGUI scroll view left or right by deltaOffset when one of the arrow objects is pressed.
 * It eases each move with SpringPanel and refuses moves past the ends of the content.
 */
using UnityEngine;

public class ScrollByClick : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;

    private float leftBound = -150;
    public float deltaOffset = 300;

    private UIScrollView scrollView;

    void Start()
    {
        scrollView = gameObject.GetComponent<UIScrollView>();
        UIEventListener.Get(leftArrow).onPress += OnLeftArrowClick;
        UIEventListener.Get(rightArrow).onPress += OnRightArrowClick;
    }

    private void OnLeftArrowClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Vector3 pos = scrollView.transform.localPosition;
            // With the defaults the threshold is -150 + 75 = -75. A view at x = -300 springs back
            // to 0, while a view at x = 0 never moves further left.
            if (pos.x < (leftBound + (deltaOffset / 4)) && pos.x != 0)
            {
                pos.x += deltaOffset;
                SpringPanel.Begin (gameObject, pos, 3);
            }
        }
    }

    private void OnRightArrowClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Vector3 pos = scrollView.transform.localPosition;
            // Twice the bounds extent is the content width. For an extent of 450 this gives 900 -
            // 75 = 825, so the view keeps stepping left while |x| is at most 825.
            float rightBound = (scrollView.bounds.extents.x * 2) - (deltaOffset / 4);

            if (Mathf.Abs(pos.x) <= rightBound)
            {
                if (scrollView.bounds.extents.x != 0)
                {
                    pos.x -= deltaOffset;
                    SpringPanel.Begin (gameObject, pos, 3);
                }
            }
        }
    }
}
