/*
 * Builds a popup menu around a map location. Init creates one button per menu item under the
 * anchor for its corner, highlights the item the current tutorial step calls for, and starts a
 * fade-in. The fade drives the global shader value _GameMenuButtonPhase together with the menu
 * sprite's alpha. Dismiss runs the fade-out and then OnAnimationOutDone. Update keeps the base
 * panel over the location's on-screen position each frame, and CleanChildren destroys the buttons
 * under the four anchors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
	public class PopupWidget : GameBehaviour
	{
		/// <summary>
		/// Length of the fade-in in seconds; also the divisor in the fade-out fraction.
		/// </summary>
		public float                                                                                    animationTime           = 1.0f;
	    public GameObject                                                                               popupBasePanel;
	    public Transform                                                                                TopRightAnchor;
	    public Transform                                                                                TopLeftAnchor;
	    public Transform                                                                                BottomRightAnchor;
	    public Transform                                                                                BottomLeftAnchor;
	    public UI2DSprite                                                                               gameMenuSprite;

	    public PopupButton                                                                              popupButtonsPrefabLeft;
		public PopupButton                                                                              popupButtonsPrefabRight;

	    /// <summary>
	    /// Every button made by Init is added here.
	    /// </summary>
	    private readonly List<PopupButton>                                                              buttons                 = new List<PopupButton>();

	    public Action                                                                                   OnAnimationOutDone { get; set; }
        /// <summary>
        /// Set by Init and read every frame by Update, so Update depends on Init having run.
        /// </summary>
        private GeoLocation                                                                             locationToSnapTo;

        public void                                                                                     Init<T>(PopupSettings<T>    settings, 
	                                                                                                            T                   target,
	                                                                                                            GeoLocation         location)
	    {
	        locationToSnapTo                                                                            = location;
	        var index = 0;
		    foreach (var menuItem in settings)
	        {
	            // An item with a position other than the four corners ends Init at once: later
	            // items get no button and the fade-in never starts.
	            PopupButton button;

	            // Left corners use the left prefab and right corners the right one; each button is
	            // parented under its corner's anchor.
	            if(menuItem.position == PopupButtonPosition.BottomLeft)
	            {
	                button                                                                              = GLMonoBehaviour.Instantiate(popupButtonsPrefabLeft, BottomLeftAnchor.gameObject);
	            }
	            else if (menuItem.position == PopupButtonPosition.TopLeft)
	            {
	                button                                                                              = GLMonoBehaviour.Instantiate(popupButtonsPrefabLeft, TopLeftAnchor.gameObject);
	            }
				else if (menuItem.position == PopupButtonPosition.BottomRight)
	            {
	                button                                                                              = GLMonoBehaviour.Instantiate(popupButtonsPrefabRight, BottomRightAnchor.gameObject);
	            }
				else if (menuItem.position == PopupButtonPosition.TopRight)
	            {
	                button                                                                              = GLMonoBehaviour.Instantiate(popupButtonsPrefabRight, TopRightAnchor.gameObject);
	            }
		        else { return; }

				if (GameManager.GameMode == GameMode.Tutorial)
				{
					// Since && binds tighter than ||, each line pairs one tutorial step with one
					// label, and only that button's colour tween plays.
					if(TutorialManager.CurrentStep == TutorialStep.Step4_1 && menuItem.Label == "Claim" ||
						TutorialManager.CurrentStep == TutorialStep.Step5_1 && menuItem.Label == "Harvest" ||
						TutorialManager.CurrentStep == TutorialStep.Step7_2 && menuItem.Label == "Block Raid" ||
						TutorialManager.CurrentStep == TutorialStep.Step8_1 && menuItem.Label == "Start Raid") 
					{
						button.GetComponentInChildren<TweenColor>().PlayForward();
					}
				}
	            // Init must come before ShowButton, which shows the text Init stored.
	            button.Init(menuItem, target);
	            button.ShowButton();
	            buttons.Add(button);
	            index++;
	        }

	        Console.Log(ConsoleMessageType.GUI, "Popup Instantiated");
	        // The fade-in starts only after every button exists.
	        StartCoroutine(AnimateIn());
	    }

        private IEnumerator                                                                             AnimateIn()
        {
            var time                                                                                    = 0.0f;

            while (time < animationTime)
            {
                // With animationTime 1 and 0.25 seconds elapsed, the phase and alpha are both
                // 0.25.
                var fraction                                                                            = time/animationTime;
                SetPhase(fraction);
                SetSpriteAlpha(fraction);
                time                                                                                    += Time.deltaTime;

                yield return null;
            }

            // The last fraction inside the loop stays below 1, so the final values are set here;
            // an animationTime of 0 goes straight to this step.
            SetPhase(1.0f);
            SetSpriteAlpha(1.0f);
        }

        private IEnumerator                                                                             AnimateOut()
        {
            var time                                                                                    = 0.0f;

            while (time < 0.0f)
            {
                var fraction                                                                            = time/animationTime;
                SetPhase(1.0f - fraction);
                SetSpriteAlpha(1.0f - fraction);
                time                                                                                    += Time.deltaTime;

                yield return null;
            }

            SetPhase(0.0f);
            SetSpriteAlpha(0.0f);
            // OnAnimationOutDone is optional and runs only after phase and alpha are set.
            if (OnAnimationOutDone != null) OnAnimationOutDone();
        }
        
        private void                                                                                    SetSpriteAlpha(float fraction)
	    {
	        if (gameMenuSprite == null)
	        {
                Debug.LogWarning("gameMenuSprite is null");
	            return;
	        }

	        var color                                                                                   = gameMenuSprite.color;
	        // Alpha is kept between 0.01 and 1, so a fraction of 0 gives 0.01 and 1.5 gives 1.
	        color.a                                                                                     = Mathf.Clamp(fraction, 0.01f, 1.0f);
	        gameMenuSprite.color                                                                        = color;
	    }
        
        private void                                                                                    SetPhase(float phase)
        {
            // The same global shader value as in ZENRIREN_SetIngameMenuPhase, so both write to it.
            Shader.SetGlobalFloat("_GameMenuButtonPhase", phase);
        }

        public void                                                                                     CleanChildren()
		{
		    // Destroys only the children of each anchor; the anchors remain for the next Init.
		    NGUITools.DestroyChildren(TopLeftAnchor);
            NGUITools.DestroyChildren(TopRightAnchor);
            NGUITools.DestroyChildren(BottomLeftAnchor);
            NGUITools.DestroyChildren(BottomRightAnchor);
		}

	    public void                                                                                     Dismiss()
	    {
            // Unity cannot start a coroutine on an inactive object, so a hidden popup skips the
            // fade-out and OnAnimationOutDone is not called.
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimateOut());
            }
	    }

	    public void Update()
	    {
	        // Game.GetUnityPosition turns the stored location into a world position every frame,
	        // and the panel is re-placed over it each time.
	        GUIManager.PositionOver3D(popupBasePanel.GetComponent<UIWidget>(), Game.GetUnityPosition(locationToSnapTo));
	    }
	}
}
