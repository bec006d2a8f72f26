/*
 * Wraps a Firebase Realtime Database query in a fluent builder. The constructor walks from the
 * root reference down one child per path segment. Each later method replaces the stored query with
 * the narrowed query the SDK returns, then returns the same LocalQuery so calls can be chained.
 * Callers read the finished query from firebaseQuery.
 */
using Firebase.Database;

public class LocalQuery
{
    /// <summary>
    /// The query built so far. Each builder call overwrites it, so the object holds only the latest
    /// narrowed form.
    /// </summary>
    public Query firebaseQuery;
    /// <summary>
    /// The location reached by the path. Only the constructor reads or assigns it.
    /// </summary>
    DatabaseReference dbRef;

    /// <summary>
    /// With no segments the query points at the database root, while ("a", "b") yields root/a/b.
    /// </summary>
    public LocalQuery(params string[] path)
    {
        dbRef = FirebaseDatabase.DefaultInstance.RootReference;

        foreach (string s in path)
        {
            dbRef = dbRef.Child(s);
        }

        firebaseQuery = dbRef;
    }

    public LocalQuery LimitToLast(int n)
    {
        // The assignment is needed because SDK query methods return a new query rather than
        // changing the existing one.
        firebaseQuery = firebaseQuery.LimitToLast(n);
        return this;
    }

    public LocalQuery LimitToFirst(int n)
    {
        firebaseQuery = firebaseQuery.LimitToFirst(n);
        return this;
    }

    public LocalQuery StartAt(string value)
    {
        firebaseQuery = firebaseQuery.StartAt(value);
        return this;
    }

    public LocalQuery StartAt(double value)
    {
        firebaseQuery = firebaseQuery.StartAt(value);
        return this;
    }

    public LocalQuery StartAt(bool value)
    {
        firebaseQuery = firebaseQuery.StartAt(value);
        return this;
    }

    /// <summary>
    /// The overloads taking a key break ties among children that share the same ordered value,
    /// following the SDK's StartAt, EndAt and EqualTo semantics.
    /// </summary>
    public LocalQuery StartAt(string value, string key)
    {
        firebaseQuery = firebaseQuery.StartAt(value: value, key: key);
        return this;
    }

    public LocalQuery StartAt(double value, string key)
    {
        firebaseQuery = firebaseQuery.StartAt(value: value, key: key);
        return this;
    }

    public LocalQuery StartAt(bool value, string key)
    {
        firebaseQuery = firebaseQuery.StartAt(value: value, key: key);
        return this;
    }

    public LocalQuery EndAt(string value)
    {
        firebaseQuery = firebaseQuery.EndAt(value);
        return this;
    }

    public LocalQuery EndAt(double value)
    {
        firebaseQuery = firebaseQuery.EndAt(value);
        return this;
    }

    public LocalQuery EndAt(bool value)
    {
        firebaseQuery = firebaseQuery.EndAt(value);
        return this;
    }

    public LocalQuery EndAt(string value, string key)
    {
        firebaseQuery = firebaseQuery.EndAt(value: value, key: key);
        return this;
    }

    public LocalQuery EndAt(double value, string key)
    {
        firebaseQuery = firebaseQuery.EndAt(value: value, key: key);
        return this;
    }

    public LocalQuery EndAt(bool value, string key)
    {
        firebaseQuery = firebaseQuery.EndAt(value: value, key: key);
        return this;
    }

    public LocalQuery EqualTo(string value)
    {
        firebaseQuery = firebaseQuery.EqualTo(value);
        return this;
    }

    public LocalQuery EqualTo(double value)
    {
        firebaseQuery = firebaseQuery.EqualTo(value);
        return this;
    }

    public LocalQuery EqualTo(bool value)
    {
        firebaseQuery = firebaseQuery.EqualTo(value);
        return this;
    }

    public LocalQuery EqualTo(string value, string key)
    {
        firebaseQuery = firebaseQuery.EqualTo(value: value, key: key);
        return this;
    }

    public LocalQuery EqualTo(double value, string key)
    {
        firebaseQuery = firebaseQuery.EqualTo(value: value, key: key);
        return this;
    }

    public LocalQuery EqualTo(bool value, string key)
    {
        firebaseQuery = firebaseQuery.EqualTo(value: value, key: key);
        return this;
    }

    public LocalQuery OrderByKey()
    {
        firebaseQuery = firebaseQuery.OrderByKey();
        return this;
    }

    public LocalQuery OrderByValue()
    {
        firebaseQuery = firebaseQuery.OrderByValue();
        return this;
    }

    public LocalQuery OrderByChild(string path)
    {
        firebaseQuery = firebaseQuery.OrderByChild(path);
        return this;
    }

    /// <summary>
    /// Orders by the "timestamp" child and keeps entries at or after a cutoff of minutes times
    /// 60000 before DataConnection.ServerTimestamp, which treats the timestamp as milliseconds. For
    /// minutes = 5 the cutoff is that value minus 300000. Because it adds its own OrderByChild,
    /// this call uses up the query's ordering.
    /// </summary>
    public LocalQuery SeenInLastNMinutes(int minutes)
    {
        long oneHourAgo = DataConnection.ServerTimestamp - 60000 * minutes;
        firebaseQuery = firebaseQuery.OrderByChild("timestamp").StartAt(oneHourAgo);
        return this;
    }
}
