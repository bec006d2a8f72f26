/// <summary>
/// Why a database request was cancelled, handed to a request's onCanceled callback. No caller
/// names a value yet.
/// </summary>
public enum FirebaseCanceledType
{
}
