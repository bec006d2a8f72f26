/*
 * Tracks successive drag vectors and raises one of two events when the stored vector's length
 * grows or shrinks against the one before it; Reset makes the next value start a fresh pair.
 */
using UnityEngine;

namespace DrasaNia{
    public class DragVector {
        private bool hasPreviousValue;
        private Vector3 previousVector;
        private Vector3 currentVector;

        public event System.Action OnVectorPositive;
        public event System.Action OnVectorNegative;

        public Vector3 CurrentVector{

            set{
                    if(hasPreviousValue){
                         // The comparison uses the pair stored before this call, so a new value
                         // only affects the event on the following set; equal lengths raise
                         // nothing.
                         if(currentVector.magnitude > previousVector.magnitude){
                            if(OnVectorPositive != null){
                                OnVectorPositive();
                            }
                        }else if(currentVector.magnitude < previousVector.magnitude){
                            if(OnVectorNegative != null){
                                OnVectorNegative();
                            }
                        }
                        previousVector = currentVector;
                        currentVector = value;
                    }
                    else{
                        // The first value after construction or Reset seeds both fields, so no
                        // event fires.
                        currentVector = value;
                        previousVector = value;
                        hasPreviousValue = true;
                    }
            }
        }
        
        public DragVector(){
            hasPreviousValue = false;
        }
        
        public void Reset(){
            hasPreviousValue = false;
        }
        
    }
}
