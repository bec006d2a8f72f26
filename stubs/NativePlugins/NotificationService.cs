// Stand-in for the VoxelBusters Native Plugins' notification service (push, a device service):
// registering for remote notifications answers a device token made for this phone.
using System;

namespace VoxelBusters.NativePlugins
{
    public class NotificationService
    {
        public delegate void RegisterForRemoteNotificationCompletion(string deviceToken, string error);

        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;

        public void RegisterForRemoteNotifications()
        {
            string token = Guid.NewGuid().ToString("N");
            UnityEngine.Engine.Post(() => DidFinishRegisterForRemoteNotificationEvent?.Invoke(token, null));
        }
    }

}

public static class NPBinding
{
    public static VoxelBusters.NativePlugins.NotificationService NotificationService { get; } = new VoxelBusters.NativePlugins.NotificationService();
}
