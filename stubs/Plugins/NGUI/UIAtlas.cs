// Stand-in for NGUI: UIAtlas (a sprite atlas asset; only referenced as a field type).
using UnityEngine;

public class UIAtlas : MonoBehaviour { }
