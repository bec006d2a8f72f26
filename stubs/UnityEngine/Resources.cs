// Stand-in for UnityEngine.Resources: the repo has no assets, so a path loads a blank placeholder
// (for a prefab: an object that adds the component asked of it), the same one each time. Loaded
// without a type, a path gives a prefab.
namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Engine.LoadResource<T>(path);
        }

        public static Object Load(string path)
        {
            return Engine.LoadResource<GameObject>(path);
        }
    }
}
