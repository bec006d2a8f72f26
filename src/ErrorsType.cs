/// <summary>
/// The kind of notice UIErrorPage shows; its value indexes the page's templates and icons. No
/// caller names a value.
/// </summary>
public enum ErrorsType
{
}
