/*
 * Collapses the auto-spin panel of the parent LowerHudBehaviour whenever a touch or left click
 * ends at a point that does not hit this object's own 2D collider. Touches are checked every
 * frame. The mouse is read only when no touch is present, so one press is not handled twice on
 * devices that report both.
 */
using UnityEngine;

namespace BelriTra
{
    public class AutoCloseBehaviour : MonoBehaviour
    {
        private void Update()
        {
            foreach (Touch touch in Input.touches)
            {
                HandleTouch(Camera.main.ScreenToWorldPoint(touch.position), touch.phase);
            }

            if (Input.touchCount == 0)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    HandleTouch(Camera.main.ScreenToWorldPoint(Input.mousePosition), TouchPhase.Ended);
                }
            }
        }

        private void HandleTouch(Vector3 pos, TouchPhase touchPhase)
        {
            switch (touchPhase)
            {
                // Only a release matters here; began and moved phases are ignored.
                case TouchPhase.Began:
                    break;
                case TouchPhase.Moved:
                    break;
                case TouchPhase.Ended:
                    // A zero-direction ray reports the collider at that world point, if any. A
                    // miss and a hit on some other collider both count as outside.
                    RaycastHit2D hit = Physics2D.Raycast(new Vector2(pos.x, pos.y), Vector2.zero);
                    if (hit.collider == null || hit.collider != GetComponent<Collider2D>())
                    {
                        gameObject.GetComponentInParent<LowerHudBehaviour>().ExpandAutoSpin(false);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
