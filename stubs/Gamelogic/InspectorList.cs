// Stand-in for the Gamelogic Extensions library's InspectorList<T>: a list that Unity's inspector
// edits (a serialized list of values).
using System.Collections.Generic;

namespace Gamelogic.Extensions
{
    public class InspectorList<T> : List<T>
    {
    }
}
