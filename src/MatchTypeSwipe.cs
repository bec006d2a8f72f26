/*
 * Drives a two-position switch between elimination and respawn match modes. SetAttribute maps 0
 * (elimination) through 1 (respawn) onto the knob's position and colours. Each mode change tweens
 * that value over 0.25 seconds and then runs the first onReleased delegate. Two input paths change
 * the mode: a press-and-release on the object's collider, compared by touch x, and EventSystem
 * drags. In both, a rightward move selects respawn and a leftward one selects elimination.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MatchTypeSwipe : MonoBehaviour, IDragHandler
{
    public bool clicked;
    public bool RespawnMode { get; private set; }

    public bool isEnable;

    public Image SwipeBN, Glow;

    public RectTransform Elimination, Respawn;

    public Color EliminationColor, RespawnColor;

    /// <summary>
    /// Start and every mode change run onReleased[0], so the list needs at least one entry.
    /// </summary>
    public List<EventDelegate> onClick = new List<EventDelegate>(), onReleased = new List<EventDelegate>();
    public MatchType MatchType;
    public bool startrespawn;
    public float mousestartpos;
    public float mouseendpos;
    public float mousedirection;
    public float newmouseposition;
    // Use this for initialization
    void Start()
    {
        // startrespawn forces respawn at start. The knob is placed without a tween, and the
        // listener still runs once for the initial mode.
        if (startrespawn)
        {
            RespawnMode = true;
        }
        if (RespawnMode)
        {
            SetAttribute(1);
            RespawnMode = true;
            onReleased[0].Execute();
        }
        else
        {
            SetAttribute(0);
            RespawnMode = false;
            onReleased[0].Execute();
        }
    }

    private void OnMouseDown()
    {
        if (!isEnable)
            return;
        if (!clicked)
        {
            // Positions come from the first touch's x, read in Update only while clicked, so the
            // start value is read here from the current press.
            newmouseposition = Input.touchCount > 0 ? Input.GetTouch(0).position.x : Input.mousePosition.x;
            mousestartpos = this.newmouseposition;
            Debug.LogWarning("Swipeme " + gameObject.name);
            clicked = true;
        }
    }

    private void OnMouseUp()
    {
        if (!isEnable)
            return;
        if (clicked)
        {

            // newmouseposition changes only in ManageTouch while touches exist. With a mouse alone
            // it keeps the press value, so end equals start and no switch happens here.
            mouseendpos = newmouseposition;
            if (mouseendpos != mousestartpos)
            {


                // A positive sign means the finger moved right. For example, start 100 and end 240
                // gives +1, which moves to respawn if not already there. On this path the mode
                // flips only when the tween completes.
                mousedirection = Mathf.Sign((mouseendpos - mousestartpos));
                if (mousedirection > 0)
                {
                    if (RespawnMode == false)
                    {
                        DOTween.To(x => SetAttribute(x), 0, 1, 0.25f).OnComplete(() =>
                        {
                            RespawnMode = true;
                            onReleased[0].Execute();
                        });

                    }
                }
                else
                {
                    if (RespawnMode == true)
                    {
                        DOTween.To(x => SetAttribute(x), 1, 0, 0.25f).OnComplete(() =>
                        {
                            RespawnMode = false;
                            onReleased[0].Execute();
                        });
                    }
                }
            }
            else
            {
                mousedirection = 0;

            }
            clicked = false;
        }
    }

    public void SetAttribute(float x)
    {
        // The glow uses both colours with alpha scaled to a tenth, so at x = 0.5 it is an even mix
        // at one tenth of their alpha.
        Glow.color = Color.Lerp(EliminationColor * new Color(1, 1, 1, 0.1f), RespawnColor * new Color(1, 1, 1, 0.1f), x);
        SwipeBN.color = Color.Lerp(EliminationColor, RespawnColor, x);
        SwipeBN.rectTransform.localPosition = Vector3.Lerp((Elimination.localPosition), (Respawn.localPosition), x);
    }

    // Update is called once per frame
    void Update()
    {
        ManageTouch();
    }

    void ManageTouch()
    {
        if (clicked && Input.touches.Length > 0)
        {
            newmouseposition = Input.GetTouch(0).position.x;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drag steps of 0.25 pixels or less in x are ignored.
        if (Mathf.Abs(eventData.delta.x) > 0.25f)
        {
            float mousediretcion = Mathf.Sign(eventData.delta.x);

            if (mousediretcion > 0)
            {
                if (!RespawnMode)
                {
                    // Here the mode is set before the tween starts, so further drag events in the
                    // same direction do not start another tween.
                    RespawnMode = true;
                    DOTween.To(x => SetAttribute(x), 0, 1, 0.25f).OnComplete(() => { onReleased[0].Execute(); });
                }
            }
            else
            {
                if (RespawnMode)
                {
                    RespawnMode = false;
                    DOTween.To(x => SetAttribute(x), 1, 0, 0.25f).OnComplete(() => { onReleased[0].Execute(); });
                }
            }
        }
    }
}
