// Stand-in for the Unity engine (UnityEngine): LayerMask.NameToLayer over the project's named layers.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The layer's number; a name not seen before gets the next free one, as a project's layer list would hold it.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = s_layers.IndexOf(layerName);
            if (i >= 0) return i;
            s_layers.Add(layerName);
            return s_layers.Count - 1;
        }
    }
}
