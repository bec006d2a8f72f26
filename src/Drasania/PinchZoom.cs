/*
 * Turns a two-finger pinch into zoom steps. While exactly two touches are down, each frame the
 * vector between them is fed to a DragVector, whose positive and negative signals call
 * GUIManager.IncZoom and GUIManager.DecZoom. Whenever the touch count changes to anything other
 * than two, the DragVector is reset so the next pinch starts fresh.
 */
using System;
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
    public class PinchZoom : GameBehaviour
    {
        private ObservedValue<int>                                                                      touchCount;
        private DragVector                                                                              dragVector;

        public void Start()
        {
            Input.multiTouchEnabled                                                                     = true;
            touchCount                                                                                  = new ObservedValue<int>(Input.touchCount);
            // UpdateDragVector runs through the observed value's change event, not every frame.
            touchCount.OnValueChange                                                                    += UpdateDragVector;
            dragVector                                                                                  = new DragVector();
            dragVector.OnVectorPositive                                                                 += GUIManager.IncZoom;
            dragVector.OnVectorNegative                                                                 += GUIManager.DecZoom;
        }

        public void Update()
        {
            touchCount.Value                                                                            = Input.touchCount;

            if (touchCount.Value == 2)
            {
                // The vector points from the first touch to the second, so its length grows as the
                // fingers spread.
                dragVector.CurrentVector                                                                = Input.touches[1].position - Input.touches[0].position;
            }
        }

        private void                                                                                    UpdateDragVector()
        {
            // Changing into two touches keeps the state; leaving two, or moving between other
            // counts, resets it.
            if (touchCount.Value != 2)
            {
                dragVector.Reset();
            }
        }

        private void                                                                                    TestMessage(string name)
        {
            Console.Log(ConsoleMessageType.Input, name);
        }
    }
}
