// Stand-in for UnityEngine.Resources: the repo has no assets, so a path loads a blank placeholder
// (for a prefab: an object that adds the component asked of it), the same one each time.
namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Engine.LoadResource<T>(path);
        }
    }
}
