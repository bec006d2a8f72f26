/*
 * Lets the player switch between the human and evolved teams by swiping a button sideways. While
 * the collider is pressed, Update copies the first touch's X into newmouseposition. On release,
 * the sign of its change from the press position picks the direction, and a 0.25 s DOTween tween
 * drives SetAttribute, which blends position, color and glow between the two anchors. When the
 * tween ends, selectedTeam is set and the onReleased delegates run. SelectTeamAtStart places the
 * button without animation, using the match's current team.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;


/// <summary>
/// OnMouseDown and OnMouseUp fire only for objects with a collider, and this attribute keeps one on
/// the GameObject.
/// </summary>
[RequireComponent(typeof(global::UnityEngine.BoxCollider2D))]
public class TeamSwipe : MonoBehaviour {

    private Animator anim;
    private bool clicked;
    public bool isEnable;
    public bool isAnimating;
    public UnityEngine.UI.Image SwipeBTN;
    public UnityEngine.UI.Image Glow;
    public RectTransform HumanTransform;
    public RectTransform EvolvedTransform;
    public Color humanColor;
    public Color evolvedColor;
    public Team selectedTeam;
    private float newposition;
    private float oldposition;

    public bool isMain=true;
    public float mousestartpos;
    public float mouseendpos;
    public float mousedirection;
    public float newmouseposition;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onReleased = new List<EventDelegate>();

    
	// Use this for initialization
	void Start () {
    }

    /// <summary>
    /// Any team other than human or evolved is treated as human. The human branch calls
    /// UpdatePlayerTeam directly, while the evolved branch runs the onReleased delegates instead.
    /// </summary>
    public void SelectTeamAtStart()
    {
        selectedTeam = GlobalGameManager.playerTeamForCurrentMatch;

        if (selectedTeam == Team.HUMAN)
        {
            selectedTeam = Team.HUMAN;
            SwipeBTN.rectTransform.localPosition = HumanTransform.localPosition;
            // Multiplying by (1,1,1,0.1) keeps the RGB channels and scales alpha to a tenth, so an
            // opaque team color gives a glow at alpha 0.1.
            Glow.color = humanColor * new Color(1,1,1,0.1f);
            SwipeBTN.color = humanColor;
            IZSingleton<ClassSelectionManager>.Instance.UpdatePlayerTeam();
        }
        else if (selectedTeam == Team.EVOLVED)
        {
            selectedTeam = Team.EVOLVED;
            SwipeBTN.rectTransform.localPosition = EvolvedTransform.localPosition;
            Glow.color = evolvedColor * new Color(1, 1, 1, 0.1f);
            SwipeBTN.color = evolvedColor;
            ExecuteAction(onReleased);
        }
        else
        {
            selectedTeam = Team.HUMAN;
            SwipeBTN.rectTransform.localPosition = HumanTransform.localPosition;
            Glow.color = humanColor * new Color(1, 1, 1, 0.1f);
            SwipeBTN.color = humanColor;
            IZSingleton<ClassSelectionManager>.Instance.UpdatePlayerTeam();
        }
    }

    void OnMouseDown()
    {
        if (!isEnable)
        {
            return;
        }
        if (!clicked)
        {
            // Positions come from the first touch, not from the mouse, so with
            // no touch the start and end are equal and nothing happens.
            if (Input.touches.Length > 0)
            {
                newmouseposition = (Input.GetTouch(0).position.x);
            }
            mousestartpos = newmouseposition;
            Debug.LogWarning("Swipeme " + gameObject.name);
            clicked = true;
        }
	}

    void OnMouseUp()
    {
        if (!isEnable)
        {
            return;
        }
        if (clicked)
        {
            mouseendpos = newmouseposition;
            // Example: a press at x=200 and a release at x=350 give sign +1, which moves to
            // evolved; equal positions set the direction to 0 and start nothing.
            if(mouseendpos!=mousestartpos)
            {
                mousedirection = Mathf.Sign(mouseendpos - mousestartpos);
                if (mousedirection > 0)
                {
                    // A swipe toward the team that is already selected starts no tween.
                    if (selectedTeam != Team.EVOLVED)
                    {
                        // The team and the callbacks change only when the tween completes, 0.25 s
                        // after release.
                        DOTween.To(x =>
                        {
                            SetAttribute(x);
                        }, 0, 1, 0.25f).OnComplete(() =>
                        {
                            selectedTeam = Team.EVOLVED;
                            ExecuteAction(onReleased);
                        });
                    }
                }
                else
                {
                    if (selectedTeam != Team.HUMAN)
                    {
                        DOTween.To(x =>
                        {
                            SetAttribute(x);
                        }, 1, 0, 0.25f).OnComplete(() =>
                        {
                            selectedTeam = Team.HUMAN;
                            ExecuteAction(onReleased);
                        });
                    }
                }
            }
            else
            {
                mousedirection = 0;
            }
            
            // Cleared at once, so a new press can begin while the tween is still running.
            clicked = false;
        }
	}

    /// <summary>
    /// x blends from human (0) to evolved (1); at 0.5 the button sits halfway between the anchors
    /// with mixed colors.
    /// </summary>
    public  void SetAttribute(float x)
    {
        Glow.color = Color.Lerp(humanColor * new Color(1, 1, 1, 0.1f), evolvedColor * new Color(1, 1, 1, 0.1f), x);
        SwipeBTN.color = Color.Lerp(humanColor, evolvedColor, x);
        SwipeBTN.rectTransform.localPosition = Vector3.Lerp(HumanTransform.localPosition, EvolvedTransform.localPosition, x);
    }

    // Update is called once per frame
    void Update ()
    {
        ManageTouch();
    }

    void ManageTouch()
    {
        // Only the first touch is read, and only while pressed; with no touches the last value is
        // kept.
        if (clicked)
        {
           if (Input.touches.Length > 0)
            {
                newmouseposition = (Input.GetTouch(0).position.x);
            }
        }
    }

    void ExecuteAction(List<EventDelegate> actions)
    {
        foreach (EventDelegate action in actions)
        {
            action.Execute();
        }
    }
}
