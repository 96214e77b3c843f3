// Stand-in for the GCM push plug-in's GcmEvents: only the registration id it keeps (no push service).
public class GcmEvents
{
    /// <summary>The device's GCM registration id, which the plug-in has once the app has started (made up here, one for each run).</summary>
    public static string m_regid = "APA91b" + System.Guid.NewGuid().ToString("N");
}
