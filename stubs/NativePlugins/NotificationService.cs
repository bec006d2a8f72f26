// Stand-in for the VoxelBusters Native Plugins' notification service (push, a device service):
// registering for remote notifications answers the device token of this phone (made once a data
// folder and kept there, as a phone keeps its token).
using System;

namespace VoxelBusters.NativePlugins
{
    public class NotificationService
    {
        public delegate void RegisterForRemoteNotificationCompletion(string deviceToken, string error);

        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;

        public void RegisterForRemoteNotifications()
        {
            string path = System.IO.Path.Combine(UnityEngine.Engine.DataPath, "push-token");
            if (!System.IO.File.Exists(path))
                System.IO.File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            string token = System.IO.File.ReadAllText(path);
            UnityEngine.Engine.Post(() => DidFinishRegisterForRemoteNotificationEvent?.Invoke(token, null));
        }
    }

}

public static class NPBinding
{
    public static VoxelBusters.NativePlugins.NotificationService NotificationService { get; } = new VoxelBusters.NativePlugins.NotificationService();
}
