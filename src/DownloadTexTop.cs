/// <summary>
/// The avatar and picture loader of the friends, news and settings windows.
/// </summary>
public class DownloadTexTop : DownloadTexture
{
}
