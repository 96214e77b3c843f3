/*
 * Only holds the hero animator and the button; no behaviour.
 */
using UnityEngine;

/// <summary>
/// タイトル画像の引き継ぎボタンと勇者のアニメーション
/// </summary>
public class TitleTransButtonController : MonoBehaviour
{
	public Animator anim_yuusya;
	public UIButton button;
}
