/// <summary>
/// The push service's registration of the device. The sync sends its token as gcm_id.
/// </summary>
public class OneSignalController
{
    /// <summary>
    /// The device's push token; empty while the device is not registered for pushes.
    /// </summary>
    public static string PushToken = string.Empty;
}
