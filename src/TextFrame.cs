using UnityEngine;

/// <summary>
/// 枠付きの文字表示
/// </summary>
public class TextFrame : MonoBehaviour
{
	public UILabel label;
}
