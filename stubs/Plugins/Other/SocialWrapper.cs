// Stand-in for the SocialWrapper plug-in (SocialConnector share sheet, ClipBoard): keeps what it is given.
namespace SocialWrapper
{
    public static class SocialConnector
    {
        /// <summary>Text of the last Share call (null before).</summary>
        public static string LastSharedText { get; private set; }
        public static string LastSharedUrl { get; private set; }

        public static void Share(string text)
        {
            LastSharedText = text;
            LastSharedUrl = null;
        }
    }

    public static class ClipBoard
    {
        /// <summary>What is on the clipboard (null before anything was sent).</summary>
        public static string Text { get; private set; }

        public static void Send(string text) { Text = text; }
    }
}
