// Stand-in for NGUI: UIAtlas (a sprite atlas asset; only referenced as a field type).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    /// <summary>Names of the sprites the atlas holds (stand-in: filled by whoever builds it).</summary>
    public List<string> spriteNames = new List<string>();
}
