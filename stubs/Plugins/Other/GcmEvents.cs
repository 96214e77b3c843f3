// Stand-in for the GCM push plug-in's GcmEvents: only the registration id it keeps (no push service).
public class GcmEvents
{
    /// <summary>The device's GCM registration id; empty until the host sets one.</summary>
    public static string m_regid = "";
}
