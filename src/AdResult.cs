/// <summary>
/// What became of an advertisement: Started when it opens, then one of the others when it ends.
/// </summary>
public enum AdResult
{
    Started,
    Finished,
    Skipped,
    Failed,
    Error
}
