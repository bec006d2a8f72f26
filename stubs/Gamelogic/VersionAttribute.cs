// Stand-in for the Gamelogic Extensions library's VersionAttribute: the library version a type came in.
using System;

namespace Gamelogic
{
    [AttributeUsage(AttributeTargets.All)]
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(int mainVersion, int subVersion, int subSubVersion)
        {
        }
    }
}
