using System;

namespace FenteVel.DataModeling
{
    /// <summary>
    /// A task the app pushes to the back end's queue: who asks, what kind of work, and its data.
    /// </summary>
    [Serializable]
    public class TaskDataModel<T>
    {
        public string userId;
        public string kind;
        public T data;
    }

    /// <summary>
    /// The data of a "fetchMapData" task: the key of the map tile, zoom/x/y.
    /// </summary>
    [Serializable]
    public class FetchMapDataRequestDataModel
    {
        public string key;
    }
}
