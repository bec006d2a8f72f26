// Stand-in for the Gamelogic Extensions library's ObservedValue<T>: a value that raises
// OnValueChange when it is set to a different value.
using System;
using System.Collections.Generic;

namespace Gamelogic
{
    public class ObservedValue<T>
    {
        T value;

        public event Action OnValueChange;

        public ObservedValue(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                    return;
                this.value = value;
                if (OnValueChange != null)
                    OnValueChange();
            }
        }
    }
}
