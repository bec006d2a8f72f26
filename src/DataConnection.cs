/*
 * Wraps the Firebase Realtime Database behind a singleton, so callers work with string-array paths
 * and callbacks rather than raw references. OnAwake opens the connection, stores the root
 * reference and fetches the server clock offset. Every read, write, delete, transaction and
 * subscription builds its reference from that stored root. Map geometry is read from a cache path;
 * on a miss, a request is queued and the cache path is watched until data arrives. Child and value
 * subscriptions record the exact handler they attach in nested dictionaries, so the matching
 * unsubscribe call can detach that same delegate later.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using SimpleJSON;
using UnityEngine;
using Firebase.Database;
using FenteVel.DataModeling;
 
/// <summary>
/// Selects which of the three Firebase child events a subscription attaches to; the subscribe and
/// remove methods switch on it to pick ChildAdded, ChildChanged or ChildRemoved.
/// </summary>
public enum ChildEvent
{
    Added,
    Changed,
    Removed
}
public class DataConnection : IZSingleton<DataConnection>
{
    /// <summary>
    /// Used by RunTransaction: it receives the node's current value and returns the value to store
    /// in its place.
    /// </summary>
    public delegate object TransactionCallback(object obj);
    
    /// <summary>
    /// Set in OnAwake; every path built by this class starts from here, so no other method works
    /// before OnAwake has run.
    /// </summary>
    private DatabaseReference dbRoot;
    /// <summary>
    /// Milliseconds to add to the local clock to approximate the server clock. It stays 0 until the
    /// .info/serverTimeOffset read in OnAwake completes, and it is written from that task's
    /// continuation.
    /// </summary>
    private long serverTimeOffset = 0;

    /// <summary>
    /// Keyed reference → caller action → event → the lambda actually attached, because the lambda
    /// made in SubscribeToNodes is a new delegate each time and only that exact instance can be
    /// detached with -=.
    /// </summary>
    private Dictionary<DatabaseReference, Dictionary<Action<string, JSONNode>, Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>>> childChangedDictionary = new Dictionary<DatabaseReference, Dictionary<Action<string, JSONNode>, Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>>>();
    /// <summary>
    /// Keyed reference → caller action → attached ValueChanged lambda. A single handler per action
    /// is kept for each reference.
    /// </summary>
    private Dictionary<DatabaseReference, Dictionary<Action<string, object>, EventHandler<ValueChangedEventArgs>>> valueChangedDictionary = new Dictionary<DatabaseReference, Dictionary<Action<string, object>, EventHandler<ValueChangedEventArgs>>>();
    /// <summary>
    /// Same three-level layout as childChangedDictionary, but keyed by the Query taken from a
    /// LocalQuery.
    /// </summary>
    private Dictionary<Query, Dictionary<Action<string, JSONNode>, Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>>> childChangedQueryDictionary = new Dictionary<Query, Dictionary<Action<string, JSONNode>, Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>>>();
    /// <summary>
    /// Same layout as valueChangedDictionary, keyed by Query; UnsubscribeFromQueryValue scans its
    /// keys by location.
    /// </summary>
    private Dictionary<Query, Dictionary<Action<string, object>, EventHandler<ValueChangedEventArgs>>> valueChangedQueryDictionary = new Dictionary<Query, Dictionary<Action<string, object>, EventHandler<ValueChangedEventArgs>>>();
    /// <summary>
    /// Local Unix time in milliseconds plus the server offset. Example: local clock 1,000,000 ms
    /// and offset -1,500 give 998,500. Before the offset arrives, this is plain local time.
    /// </summary>
    public static long ServerTimestamp
    {
        get
        {
            TimeSpan span = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long) span.TotalMilliseconds + IZSingleton<DataConnection>.Instance.serverTimeOffset;
        }
    }

    public static DatabaseReference DbRoot
    {
        get { return IZSingleton<DataConnection>.Instance.dbRoot; }
    }

    /// <summary>
    /// Percent-escapes a value so it can serve as a key. Dots are replaced as well, because
    /// EscapeURL leaves them and Firebase keys cannot contain '.'. Example: "user.name" becomes
    /// "user%2Ename". The ref argument is only read, never reassigned.
    /// </summary>
    public static string FirebaseEncode(ref string value)
    {
        return UnityEngine.WWW.EscapeURL(value).Replace(".", "%2E");
    }

    /// <summary>
    /// Reverses FirebaseEncode: "user%2Ename" becomes "user.name". The result is a new string and
    /// the ref argument is left unchanged.
    /// </summary>
    public static string FirebaseDecode(ref string value)
    {
        return UnityEngine.WWW.UnEscapeURL(value).Replace("%2E", ".");
    }

    public override void OnAwake()
    {
        // The connection is opened before the root reference is cached, and later calls reuse that
        // reference.
        FirebaseDatabase.DefaultInstance.GoOnline();
        dbRoot = FirebaseDatabase.DefaultInstance.RootReference;

        // .info/serverTimeOffset is a Firebase-provided location holding the estimated
        // client-to-server clock difference in milliseconds; it is read once here.
        dbRoot.Child(".info/serverTimeOffset")
            .GetValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogWarning("servertime fault...");
                }

                if (task.IsCompleted)
                {
                    Debug.Log("servertime offset received...");
                    serverTimeOffset = (long) task.Result.Value;
                    Debug.Log("servertime offset is " + serverTimeOffset);
                }
            });
    }

    /// <summary>
    /// Chains one Child call per segment. For example, {"users","42"} gives root/users/42, and an
    /// empty array returns the root itself.
    /// </summary>
    private DatabaseReference DatabaseReferenceConstructor(params string[] path)
    {
        DatabaseReference temp = dbRoot;
        for (int i = 0; i < path.Length; i++)
        {
            temp = temp.Child(path[i]);
        }

        return temp;
    }

    /// <summary>
    /// A single string may hold several slash-separated segments, since Child accepts a relative
    /// path such as "mapData/geometry".
    /// </summary>
    private DatabaseReference DatabaseReferenceConstructor(string path)
    {
        return dbRoot.Child(path);
    }
    /// <summary>
    ///     Generates a child reference with a unique key at the specified path, likews calls Push in Firebase
    /// </summary>
    /// <param name="path"></param>
    public string GetPushKey(string[] path)
    {
        // Push only creates a reference with a generated, chronologically ordered key; nothing is
        // written here, so the caller must write to that key for it to exist.
        var reference = DatabaseReferenceConstructor(path);
        var key = reference.Push();

        return key.Key;
    }

    public void SetValue<T>(T obj, string[] path, Action<bool> OnComplete = null)
    {
        // When the device reports no connectivity, the write is not attempted and
        // OnComplete(false) is reported at once.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (OnComplete != null)
            {
                OnComplete(false);
            }
            return;
        }

        var reference = DatabaseReferenceConstructor(path);

        // Primitive and string types go through SetValueAsync as-is. Any other type, including
        // decimal or short, takes the JSON branch, so only fields JsonUtility can serialize end up
        // stored.
        if (typeof(T) == typeof(int) ||
            typeof(T) == typeof(string) ||
            typeof(T) == typeof(bool) ||
            typeof(T) == typeof(float) ||
            typeof(T) == typeof(long) ||
            typeof(T) == typeof(double) ||
            typeof(T) == typeof(byte)
        )
        {
            // OnComplete runs inside ContinueWith, so it is invoked from the task's continuation
            // rather than guaranteed on Unity's main thread.
            reference.SetValueAsync(obj)
                .ContinueWith(task =>
                {
                    // Canceled and faulted writes both report false; any other completion reports
                    // true.
                    if (task.IsCanceled || task.IsFaulted)
                    {
                        if (OnComplete != null)
                        {
                            OnComplete(false);
                        }
                    }
                    else
                    {
                        if (OnComplete != null)
                        {
                            OnComplete(true);
                        }
                    }
                });
        }
        else
        {
            var obj2 = JsonUtility.ToJson(obj);

            reference.SetRawJsonValueAsync(obj2)
                .ContinueWith(task =>
                {
                    if (task.IsCanceled || task.IsFaulted)
                    {
                        if (OnComplete != null)
                        {
                            OnComplete(false);
                        }
                    }
                    else
                    {
                        if (OnComplete != null)
                        {
                            OnComplete(true);
                        }
                    }
                });
        }
    }

    public void DeleteValue(string[] path, Action<bool> OnComplete = null)
    {
        var reference = DatabaseReferenceConstructor(path);

        // Removing a node that does not exist still completes normally, so OnComplete(true) is
        // reported.
        reference.RemoveValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsCanceled || task.IsFaulted)
                {
                    if (OnComplete != null)
                    {
                        OnComplete(false);
                    }
                }
                else
                {
                    if (OnComplete != null)
                    {
                        OnComplete(true);
                    }
                }
            });
    }

    public void ReadValueAs<T>(string[] path, Action<bool, T> OnGetResult)
    {
        var reference = DatabaseReferenceConstructor(path);

        reference
            .GetValueAsync()
            .ContinueWith(task =>
            {
                // On failure, the callback gets default(T): 0 for numbers, null for string and
                // class types.
                if (task.IsCanceled || task.IsFaulted)
                {
                    OnGetResult(false, default(T));
                }
                else
                {
                    // Firebase hands back integers as long and decimals as double, so ChangeType
                    // converts them. For example, a stored 5 arrives as long 5 and becomes int 5
                    // when T is int. A missing node has a null Value and yields default(T).
                    if (typeof(T) == typeof(int) ||
                        typeof(T) == typeof(string) ||
                        typeof(T) == typeof(bool) ||
                        typeof(T) == typeof(float) ||
                        typeof(T) == typeof(long) ||
                        typeof(T) == typeof(double) ||
                        typeof(T) == typeof(byte)
                    )
                    {
                        var casted = task.Result.Value == null
                            ? default(T)
                            : (T) Convert.ChangeType(task.Result.Value, typeof(T));
                        OnGetResult(true, casted);
                    }
                    else
                    {
                        // Non-primitive T is rebuilt from the node's raw JSON through JsonUtility,
                        // so field names must match the stored keys.
                        OnGetResult(true, JsonUtility.FromJson<T>(task.Result.GetRawJsonValue()));
                    }
                }
            });
    }

    public void ReadValueAsJson(string[] path, Action<bool, string> OnGetResult)
    {
        var reference = DatabaseReferenceConstructor(path);

        reference
            .GetValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsCanceled || task.IsFaulted)
                {
                    OnGetResult(false, null);
                }
                else
                {
                    // The raw JSON string is passed through unparsed; for a missing node it is
                    // whatever GetRawJsonValue returns for an empty snapshot.
                    OnGetResult(true, task.Result.GetRawJsonValue());
                }
            });
    }

    public void RunTransaction(string[] path, DataConnection.TransactionCallback transaction, Action success,
        Action<string> failure)
    {
        var reference = DatabaseReferenceConstructor(path);
        // Firebase may call the transaction function several times, with the locally cached value
        // first and then the server value after a conflict, so the supplied callback should depend
        // only on its argument.
        reference.RunTransaction(mutableData =>
        {
            mutableData.Value = transaction(mutableData.Value);
            // Success is always returned, so the transaction can never abort from here; success or
            // failure is settled only by the task.
            return TransactionResult.Success(mutableData);
        }).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                failure("task is canceled");
            }
            else if (task.IsFaulted)
            {
                // Only the first inner exception's text is passed on; any others in the aggregate
                // are dropped.
                failure(task.Exception.InnerExceptions[0].ToString());
            }
            else
            {
                success();
            }
        });
    }

    public void UpdateChildren<T>(T obj, string[] path, Action<bool> OnComplete = null)
    {
        var reference = DatabaseReferenceConstructor(path);

        // The object goes to JSON via JsonUtility, then MiniJSON turns it into a key/value map of
        // its top-level fields.
        var jsonObj = JsonUtility.ToJson(obj);

        var dict = Json.Deserialize(jsonObj) as Dictionary<string, object>;

        var newDict = new Dictionary<string, object>();
        foreach (var kvp in dict)
        {
            // Each key becomes a relative path. For example, {"score":3,"name":"a"} becomes
            // {"/score/":3,"/name/":"a"}, so UpdateChildrenAsync overwrites only those children
            // and leaves siblings untouched. A nested object replaces its whole child.
            newDict.Add("/" + kvp.Key + "/", kvp.Value);
        }

        // The returned task is not observed here, so OnComplete is never called by this method.
        reference.UpdateChildrenAsync(newDict);
    }

    public void GetMapData(Vector2 location, int zoom, Action<string> onSuccess, Action<string> onFailure = null)
    {
        // The cache path is mapData/geometry/zoom/x/y. For example, location (3,7) at zoom 15
        // gives mapData/geometry/15/3/7, and OnGetCachedMapInfo rebuilds the same path.
        DatabaseReference geometryRef = dbRoot.Child("mapData/geometry").Child(zoom.ToString())
            .Child(location.x.ToString()).Child(location.y.ToString());
        geometryRef.GetValueAsync().ContinueWith(task =>
        {
            if (task.IsCanceled || task.IsFaulted)
            {
                if (onFailure != null)
                {
                    // A faulted read passes the first inner exception's text; a canceled one
                    // passes "task is canceled".
                    onFailure(task.IsFaulted ? task.Exception.InnerExceptions[0].ToString() : "task is canceled");
                }
                return;
            }
            // Even a missing node reaches here, with a null snapshot Value, and is treated as a
            // cache miss.
            OnGetCachedMapInfo(task.Result, onSuccess, location, zoom);
        });
    }

    /// <summary>
    /// A hit returns the cached string straight away. A miss queues a fetch request and waits for
    /// the same path to be filled.
    /// </summary>
    private void OnGetCachedMapInfo(DataSnapshot cachedData, Action<string> OnGetMapDataSuccess, Vector2 location,
        int zoom = 15)
    {
        if (cachedData.Value == null)
        {
            var request = CreateFetchMapDataRequest(location, zoom);
            // Push gives the request its own key under queue/tasks, so concurrent requests never
            // overwrite each other. The write's task is not awaited.
            DatabaseReference task = dbRoot.Child("queue/tasks").Push();
            task.SetRawJsonValueAsync(JsonUtility.ToJson(request));

            DatabaseReference reference = dbRoot.Child("mapData/geometry").Child(zoom.ToString())
                .Child(location.x.ToString()).Child(location.y.ToString());
            // Declared as null first so the lambda can capture its own variable and pass itself on
            // for removal once data arrives.
            EventHandler<ValueChangedEventArgs> mapDataChangedEventHandler = null;
            mapDataChangedEventHandler = (sender, e) =>
            {
                OnMapDataChanged(sender, e, reference, OnGetMapDataSuccess, mapDataChangedEventHandler);
            };
            reference.ValueChanged += mapDataChangedEventHandler;
        }
        else
        {
            // The stored value must be a string; any other stored type would fail this cast.
            OnGetMapDataSuccess((string) cachedData.Value);
        }
    }

    void OnMapDataChanged(object sender, ValueChangedEventArgs e, DatabaseReference database, Action<string> OnGetMapDataSuccess,
        EventHandler<ValueChangedEventArgs> eventHandler)
    {
        // On a database error, the message is logged and the handler stays attached.
        if (e.DatabaseError != null)
        {
            Debug.LogError(e.DatabaseError.Message);
            return;
        }

        // ValueChanged also fires with the current value when first attached, which is null on a
        // miss. Null is ignored so the listener keeps waiting; the first non-null value is
        // delivered once and the handler then detaches itself.
        if (e.Snapshot.Value != null)
        {
            OnGetMapDataSuccess(e.Snapshot.Value.ToString());
            database.ValueChanged -= eventHandler;
        }
    }

    private TaskDataModel<FetchMapDataRequestDataModel> CreateFetchMapDataRequest(Vector2 location, int zoom)
    {
        // The data key mirrors the cache path. Zoom 15 and location (3,7) give "15/3/7", which
        // matches the geometry path the listener watches.
        TaskDataModel<FetchMapDataRequestDataModel> request = new TaskDataModel<FetchMapDataRequestDataModel>()
        {
            userId = "anonymous",
            kind = "fetchMapData",
            data = new FetchMapDataRequestDataModel()
            {
                key = zoom + "/" + location.x + "/" + location.y,
            }
        };

        return request;
    }

    /// <summary>
    /// Subscribe a node to receive notifications of ChildEvent.
    /// </summary>
    /// <param name="action">String: Returns the ID of the node; JSONNode: Returns the values of the childEvent.</param>
    /// <param name="childEvent">Child event you want to subscribe. Can be Added, Removed or Changed.</param>
    /// <param name="path">The point you want to subscribe</param>
    public void SubscribeToNodes(Action<string, JSONNode> action, ChildEvent childEvent, params string[] path)
    {
        // Each call creates a new wrapper lambda that parses the snapshot's raw JSON into a
        // JSONNode and passes the child's key along with it.
        DatabaseReference reference = DatabaseReferenceConstructor(path);

        EventHandler<ChildChangedEventArgs> handler = null;
        
        handler = (sender, e) =>
        {
            action(e.Snapshot.Key, JSONNode.Parse(e.Snapshot.GetRawJsonValue()));
        };
        
        switch (childEvent)
        {
            case ChildEvent.Added:
                
                reference.ChildAdded += handler;
                break;
            
            case ChildEvent.Changed:
                
                reference.ChildChanged += handler;
                break;
            
            case ChildEvent.Removed:
                
                reference.ChildRemoved += handler;
                break;
        }
        
        // The wrapper is recorded under reference, action and event; UnsubscribeFromNodes can only
        // find it again with the same action delegate and the same path.
        AddHandlerToDictionary(reference, action, childEvent, handler);
    }
    
    #region - Dictionary

    /// <summary>
    /// The reference is rebuilt from the path and looked up as a dictionary key, so the path must
    /// produce a reference equal to the one used when subscribing.
    /// </summary>
    public void UnsubscribeFromNodes(ChildEvent childEvent, Action<string, JSONNode> action, params string[] path)
    {
        DatabaseReference reference = DatabaseReferenceConstructor(path);
        
        RemoveHandlerFromDictionary(reference, action, childEvent);        
    }

    private void RemoveHandlerFromDictionary(DatabaseReference database, Action<string, JSONNode> action, ChildEvent childEvent)
    {
        // If any of the three levels is missing, nothing is detached and nothing changes.
        if (childChangedDictionary.ContainsKey(database) 
            && childChangedDictionary[database].ContainsKey(action) 
            && childChangedDictionary[database][action].ContainsKey(childEvent))
        {
            switch (childEvent)
            {
                case ChildEvent.Added:
                    
                    database.ChildAdded -= childChangedDictionary[database][action][childEvent];
                    
                    break;
                
                case ChildEvent.Changed:
                    
                    database.ChildChanged -= childChangedDictionary[database][action][childEvent];
                    
                    break;
                
                case ChildEvent.Removed:
                    
                    database.ChildRemoved -= childChangedDictionary[database][action][childEvent];
                    
                    break;
            }
            
            // Emptied inner dictionaries are removed level by level, so a ContainsKey hit always
            // means at least one handler is still recorded.
            childChangedDictionary[database][action].Remove(childEvent);

            if (childChangedDictionary[database][action].Count == 0)
            {
                childChangedDictionary[database].Remove(action);

                if (childChangedDictionary[database].Count == 0)
                {
                    childChangedDictionary.Remove(database);
                }
            }
        }
    }
    
    private void AddHandlerToDictionary(DatabaseReference databaseReference, Action<string, JSONNode> action, ChildEvent childEvent, EventHandler<ChildChangedEventArgs> handler)
    {
        // This one-entry map is used only when the action is new for the reference. Otherwise the
        // handler is added to the existing map.
        Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>> childEventDictionary = new Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>();
        
        childEventDictionary.Add(childEvent, handler);
        
        if (!childChangedDictionary.ContainsKey(databaseReference))
        {
            childChangedDictionary.Add(databaseReference, new Dictionary<Action<string, JSONNode>, Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>>{{action, childEventDictionary}});
        }
        else if (!childChangedDictionary[databaseReference].ContainsKey(action))
        {
            childChangedDictionary[databaseReference].Add(action, childEventDictionary);
        }
        else
        {
            // If this action already has the same event on the same reference, Add throws
            // ArgumentException. By that point, SubscribeToNodes has already attached the handler.
            childChangedDictionary[databaseReference][action].Add(childEvent, handler);
        }
    }
    #endregion
    
    /// <summary>
    /// Subscribe a node to receive notifications of ValueChanged
    /// </summary>
    /// <param name="action">Method to call after ValueChanged notifications.</param>
    /// <param name="path">The point you want to subscribe.</param>
    public void SubscribeToNode(Action<string, object> action, params string[] path)
    {
        DatabaseReference reference = DatabaseReferenceConstructor(path);
        
        EventHandler<ValueChangedEventArgs> handler = null;

        handler = (sender, e) =>
        {
            // The value is delivered as the raw JSON string, typed as object, rather than as a
            // parsed node.
            action(e.Snapshot.Key, e.Snapshot.GetRawJsonValue());
        };
        
        reference.ValueChanged += handler;
        
        // The handler is recorded so UnsubscribeFromNode can detach the same delegate it attached.
        AddHandlerToValuesDictionary(reference, action, handler);
    }

    public void UnsubscribeFromNode(Action<string, object> action, params string[] path)
    {
        DatabaseReference reference = DatabaseReferenceConstructor(path);
        
        RemoveHandlerFromValuesDictionary(reference, action);
    }

    private void RemoveHandlerFromValuesDictionary(DatabaseReference database, Action<string, object> action)
    {
        if (valueChangedDictionary.ContainsKey(database) && valueChangedDictionary[database].ContainsKey(action))
        {
            // The stored lambda is the exact instance attached in SubscribeToNode, which is why -=
            // can remove it.
            database.ValueChanged -= valueChangedDictionary[database][action];
            
            valueChangedDictionary[database].Remove(action);

            if (valueChangedDictionary[database].Count == 0)
            {
                valueChangedDictionary.Remove(database);
            }
        }
    }

    private void AddHandlerToValuesDictionary(DatabaseReference databaseReference, Action<string, object> action, EventHandler<ValueChangedEventArgs> handler)
    {
        // If an action is subscribed to the same reference twice, the second handler is attached
        // but not recorded. Unsubscribing then detaches only the first.
        if (!valueChangedDictionary.ContainsKey(databaseReference))
        {
            valueChangedDictionary.Add(databaseReference, new Dictionary<Action<string, object>, EventHandler<ValueChangedEventArgs>>{{action, handler}});
        }
        else if (!valueChangedDictionary[databaseReference].ContainsKey(action))
        {
            valueChangedDictionary[databaseReference].Add(action, handler);
        }
    }
    
    #region - QueryNode

    /// <summary>
    /// Subscribe a query node to receive notifications of ChildEvent.
    /// </summary>
    /// <param name="action">String: Returns the ID of the node; JSONNode: Returns the values of the childEvent.</param>
    /// <param name="childEvent">Child event you want to subscribe. Can be Added, Removed or Changed.</param>
    /// <param name="localQuery">The query you want to subscribe</param>
    public void SubscribeToQueryNode(Action<string, JSONNode> action, ChildEvent childEvent, LocalQuery localQuery)
    {
        // The Query object from the LocalQuery is both the event source and the dictionary key, so
        // unsubscribing needs a LocalQuery carrying a key-equal query.
        Query query = localQuery.firebaseQuery;
        
        EventHandler<ChildChangedEventArgs> handler = null;
        
        handler = (sender, e) =>
        {
            action(e.Snapshot.Key, JSONNode.Parse(e.Snapshot.GetRawJsonValue()));
        };
        
        switch (childEvent)
        {
            case ChildEvent.Added:
                
                query.ChildAdded += handler;
                break;
            
            case ChildEvent.Changed:
                
                query.ChildChanged += handler;
                break;
            
            case ChildEvent.Removed:
                
                query.ChildRemoved += handler;
                break;
        }
        
        // Recorded under query, action and event, following the same rules as
        // AddHandlerToDictionary.
        AddHandlerToQueryDictionary(query, action, childEvent, handler);
    }

    public void UnsubscribeFromQueryNode(ChildEvent childEvent, Action<string, JSONNode> action, LocalQuery localQuery)
    {
        Query query = localQuery.firebaseQuery;

        // Lookup uses the query as given; if no entry matches, the call does nothing.
        RemoveHandlerFromQueryDictionary(query, action, childEvent);
    }

    private void RemoveHandlerFromQueryDictionary(Query database, Action<string, JSONNode> action, ChildEvent childEvent)
    {
        // Mirrors RemoveHandlerFromDictionary: the handler is detached, then empty levels are
        // pruned from the inside out.
        if (childChangedQueryDictionary.ContainsKey(database)
            && childChangedQueryDictionary[database].ContainsKey(action)
            && childChangedQueryDictionary[database][action].ContainsKey(childEvent))
        {
            switch (childEvent)
            {
                case ChildEvent.Added:

                    database.ChildAdded -= childChangedQueryDictionary[database][action][childEvent];
                    
                    break;

                case ChildEvent.Changed:

                    database.ChildChanged -= childChangedQueryDictionary[database][action][childEvent];

                    break;

                case ChildEvent.Removed:

                    database.ChildRemoved -= childChangedQueryDictionary[database][action][childEvent];

                    break;
            }
            
            childChangedQueryDictionary[database][action].Remove(childEvent);

            if (childChangedQueryDictionary[database][action].Count == 0)
            {
                childChangedQueryDictionary[database].Remove(action);

                if (childChangedQueryDictionary[database].Count == 0)
                {
                    childChangedQueryDictionary.Remove(database);
                }
            }
        }
    }
    
    private void AddHandlerToQueryDictionary(Query query, Action<string, JSONNode> action, ChildEvent childEvent, EventHandler<ChildChangedEventArgs> handler)
    {
        Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>> childEventDictionary = new Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>();
        
        childEventDictionary.Add(childEvent, handler);
        
        if (!childChangedQueryDictionary.ContainsKey(query))
        {
            childChangedQueryDictionary.Add(query, new Dictionary<Action<string, JSONNode>, Dictionary<ChildEvent, EventHandler<ChildChangedEventArgs>>>{{action, childEventDictionary}});
        }
        else if (!childChangedQueryDictionary[query].ContainsKey(action))
        {
            childChangedQueryDictionary[query].Add(action, childEventDictionary);
        }
        else
        {
            // A repeated action and event on the same query makes Add throw ArgumentException,
            // after the caller has attached the handler.
            childChangedQueryDictionary[query][action].Add(childEvent, handler);
        }
    }
    #endregion
    
    #region - QueryValue
    
    /// <summary>
    /// Subscribe to a query value to receive notifications of ValueChanged
    /// </summary>
    /// <param name="action">Method to call after ValueChanged notifications.</param>
    /// <param name="localQuery">The query you want to subscribe</param>
    public void SubscribeToQueryValue(Action<string, object> action, LocalQuery localQuery)
    {
        Query query = localQuery.firebaseQuery;
        
        EventHandler<ValueChangedEventArgs> handler = null;

        handler = (sender, e) =>
        {
            action(e.Snapshot.Key, e.Snapshot.GetRawJsonValue());
        };
        
        // A ValueChanged query delivers the whole filtered result set as a single raw JSON string
        // on each change.
        query.ValueChanged += handler;
        
        AddHandlerToQueryValuesDictionary(query, action, handler);
    }

    /// <summary>
    /// Unsubscribe to a query value
    /// </summary>
    /// <param name="action">Method to call after ValueChanged notifications.</param>
    /// <param name="path">The subscribed point you want to unsubscribe</param>
    public void UnsubscribeFromQueryValue(Action<string, object> action, params string[] path)
    {
        // The reference rebuilt from path is matched against the location of each query stored
        // by SubscribeToQueryValue.
        DatabaseReference reference = DatabaseReferenceConstructor(path);
        
        // The keys are copied to a list first, because removing entries while enumerating the live
        // Keys collection would throw InvalidOperationException. Every stored query whose location
        // equals the path is cleared for this action.
        foreach (Query query in new List<Query>(valueChangedQueryDictionary.Keys))
        {
            if (query.Reference.Equals(reference))
            {
                RemoveHandlerFromQueryValuesDictionary(query, action);
            }
        }
    }

    private void RemoveHandlerFromQueryValuesDictionary(Query database, Action<string, object> action)
    {
        if (valueChangedQueryDictionary.ContainsKey(database) && valueChangedQueryDictionary[database].ContainsKey(action))
        {
            // The same delegate stored at subscription is detached, then empty levels are pruned
            // so the key scan only sees live queries.
            database.ValueChanged -= valueChangedQueryDictionary[database][action];
            
            valueChangedQueryDictionary[database].Remove(action);

            if (valueChangedQueryDictionary[database].Count == 0)
            {
                valueChangedQueryDictionary.Remove(database);
            }
        }
    }

    private void AddHandlerToQueryValuesDictionary(Query databaseReference, Action<string, object> action, EventHandler<ValueChangedEventArgs> handler)
    {
        // A repeated action on the same query is attached but not recorded, so only the first
        // handler is removed by unsubscribe.
        if (!valueChangedQueryDictionary.ContainsKey(databaseReference))
        {
            valueChangedQueryDictionary.Add(databaseReference, new Dictionary<Action<string, object>, EventHandler<ValueChangedEventArgs>>{{action, handler}});
        }
        else if (!valueChangedQueryDictionary[databaseReference].ContainsKey(action))
        {
            valueChangedQueryDictionary[databaseReference].Add(action, handler);
        }
    }
    #endregion
}
