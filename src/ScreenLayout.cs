/*
 * Pins an object to a screen edge or to the center, offset by a distance in world units, and also
 * runs in the editor because of ExecuteInEditMode. GetTarget turns the current world position into
 * screen pixels with the layout camera, overwrites x and/or y with the anchor plus the offset, and
 * turns the result back into world space with z forced to 0. Without elastic, the object snaps to
 * the target on Start and every Update; with elastic, it eases toward the target at a rate set by
 * speed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenLayout : MonoBehaviour
{
    public Camera layoutCamera = null;
    public float horizontalUnits = 0;
    public float verticalUnits = 0;
    public Horizontal horizontalAnchor = Horizontal.none;
    public Vertical verticalAnchor = Vertical.none;
    public bool elastic = false;
    public float speed = 5;

    public enum Horizontal
    {
        left, center, right, none
    }

    public enum Vertical
    {
        top, center, bottom, none
    }

    void Start()
    {
        if (!elastic)
        {
            transform.position = GetTarget();
        }
    }

    void Update()
    {
        if (elastic)
        {
            // Lerp with speed * deltaTime covers a fixed share of the remaining distance each
            // frame, so the object slows near the target and never quite reaches it; a share above
            // 1 at low frame rates is clamped to a snap.
            transform.position = Vector3.Lerp(transform.position, GetTarget(), speed * Time.deltaTime);
        }
        else
        {
            transform.position = GetTarget();
        }
    }

    public Vector3 GetTarget()
    {
        // The camera is cached after the first lookup; FindUICamera prefers a camera on the UI
        // layer and otherwise falls back to the main camera.
        if (layoutCamera == null)
        {
            layoutCamera = Toolkit.FindUICamera();
        }

        // Treats the camera as orthographic, where orthographicSize is half the visible height: a
        // 1080 pixel tall screen with size 5 gives 108 pixels per unit, so horizontalUnits 2
        // becomes 216 pixels.
        float pixelsPerUnit = Screen.height / (layoutCamera.orthographicSize * 2);

        var horizontalOffset = horizontalUnits * pixelsPerUnit;
        var verticalOffset = verticalUnits * pixelsPerUnit;

        // An axis left at none keeps its current screen coordinate, so only the anchored axes
        // move.
        var position = layoutCamera.WorldToScreenPoint(transform.position);

        if (horizontalAnchor == Horizontal.center)
        {
            position.x = Screen.width / 2 + horizontalOffset;
        }
        if (horizontalAnchor == Horizontal.left)
        {
            position.x = horizontalOffset;
        }
        if (horizontalAnchor == Horizontal.right)
        {
            // Right and top anchors sit on the far edge of the screen, so a negative offset such
            // as -1 unit is needed to move inward.
            position.x = Screen.width + horizontalOffset;
        }

        if (verticalAnchor == Vertical.center)
        {
            position.y = Screen.height / 2 + verticalOffset;
        }
        if (verticalAnchor == Vertical.top)
        {
            position.y = Screen.height + verticalOffset;
        }
        if (verticalAnchor == Vertical.bottom)
        {
            position.y = verticalOffset;
        }

        var target = layoutCamera.ScreenToWorldPoint(position);
        target.z = 0;

        return target;
    }
}
