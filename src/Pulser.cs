/*
 * Blinks a sprite or text mesh between an on look and an off look by interpolating color and
 * uniform scale in LateUpdate. While pulsing is set, a timer flips the state after onDuration and
 * then after offDuration; when pulsing is off, the state is forced on. A SpriteRenderer and a
 * TextMesh on the same object are both tinted when present.
 */
using UnityEngine;

public class Pulser : MonoBehaviour
{
    public bool on = true;
    public bool pulsing = false;
    public bool smooth = true;
    public float onDuration = 0.5f;
    public Color onColor = Color.white;
    public float onScale = 1;
    public float offDuration = 0.5f;
    public Color offColor = new Color(1, 1, 1, 0);
    public float offScale = 1;

    private SpriteRenderer spriteRenderer;
    private TextMesh textMesh;

    private float stateDuration;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        textMesh = GetComponent<TextMesh>();
    }

    void LateUpdate()
    {
        if (pulsing)
        {
            // Subtracting the phase length instead of resetting the timer keeps any leftover time,
            // so frame hitches do not shift the rhythm; both checks can fire in one frame if a
            // frame is longer than a whole phase.
            stateDuration += Time.deltaTime;
            if (on && stateDuration > onDuration)
            {
                on = false;
                stateDuration -= onDuration;
            }
            if (!on && stateDuration > offDuration)
            {
                on = true;
                stateDuration -= offDuration;
            }
        }
        else
        {
            on = true;
        }

        var f = 1f;
        if (smooth && pulsing)
        {
            // Eases in quadratically: halfway through a 0.5 s on phase, f = (0.25 / 0.5)^2 = 0.25.
            // The Lerp calls below clamp f to 1 if the timer overshoots.
            f = Mathf.Pow(on ? stateDuration / onDuration : stateDuration / offDuration, 2f);
        }

        // While on, the color moves from the off values toward the on values, and while off it
        // moves the other way, so each phase starts from the look of the one before it.
        var color = Color.Lerp(on ? offColor : onColor, on ? onColor : offColor, f);

        var scale = Mathf.Lerp(on ? offScale : onScale, on ? onScale : offScale, f);
        transform.localScale = new Vector3(scale, scale, scale);

        if (spriteRenderer != null)
        {
            spriteRenderer.color = color;
        }

        if (textMesh != null)
        {
            textMesh.color = color;
        }
    }
}
