/// <summary>
/// The avatar loader of the kitten chase.
/// </summary>
public class DownLoadTextureTopImage : DownloadTexture
{
}
