/*
 * Plays a small landing bounce on a gem view over successive Update calls: one step down by a
 * speed-dependent amount, one step back to the original y, and then it turns itself off.
 */
using UnityEngine;

public class GemBounceProcessor {
    public GemBounceProcessor (GemView view, float landSpeed)  {
        // A landSpeed of 20 or more gives 3, 10 or more gives 2, and anything lower gives 1, so
        // isActive always starts true. Example: speed 15 gives 2, and a y of 100 goes to 98 and
        // then back to 100.
        bounceShift = (landSpeed >= 20f) ? 3 : (landSpeed >= 10f) ? 2 : 1;
        this.view = view;
        this.normalY = (int)view.transform.localPosition.y;
        this.isActive = (bounceShift > 0);
    }

    public bool isActive { get; private set; }

    public void Update () {
        if (!isActive) return;
        var localPosition = view.transform.localPosition;

        switch (phase) {
            case 0:
                localPosition.y = normalY - bounceShift;
                break;
            case 1:
                localPosition.y = normalY;
                break;
            default:
                isActive = false;
                break;
        }
        view.transform.localPosition = localPosition;
        phase++;
    }

    GemView view;
    int phase;
    int normalY;
    int bounceShift;
}
