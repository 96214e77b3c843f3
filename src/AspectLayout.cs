/*
 * Converts the real screen size into UI units with the width fixed at 640, then derives stretch
 * factors and y positions for the my-room layout. For example, a 1080x2160 screen gives
 * NormalizedHeight 640*2160/1080 = 1280, so CompareAspect is 1280/960 ≈ 1.33.
 */
using UnityEngine;

/// <summary>
/// 画面レイアウト. UI は幅 640 基準で, 高さ 960 の画面を元に配置されている.
/// 画面の縦横比に合わせた高さ(NormalizedHeight)と, 960 基準の領域を実際の高さに合わせる倍率を返す.
/// </summary>
public static class AspectLayout
{
	public const int BASE_WIDTH = 640;
	public const int BASE_HEIGHT = 960;

	// マイルーム画面の上下の部品の高さ(960 基準)
	const int TOP_STATUS_HEIGHT = 100;
	const int LANDSCAPE_HEIGHT = 320;

	public static int ScreenWidth { get { return Screen.width; } }
	public static int ScreenHeight { get { return Screen.height; } }

	public static int NormalizedWidth { get { return BASE_WIDTH; } }
	/// <summary>
	/// This is integer arithmetic: the product is taken before the division, and the result is
	/// truncated.
	/// </summary>
	public static int NormalizedHeight { get { return BASE_WIDTH * Screen.height / Screen.width; } }
	public static Vector3 NormalizedSize { get { return new Vector3(NormalizedWidth, NormalizedHeight, 0f); } }

	/// <summary>
	/// 画面の高さの 960 に対する比
	/// </summary>
	public static float CompareAspect { get { return (float)NormalizedHeight / BASE_HEIGHT; } }

	/// <summary>
	/// 960 基準で高さ area の領域を, 画面の高さの増減分だけ伸縮させる倍率
	/// </summary>
	public static float CompareAspectFromArea(int area)
	{
		// The whole height gain goes to this one area. For example, area 540 on a 1280-high screen
		// gives (540+320)/540 ≈ 1.59. An area of 0 gives an infinite or NaN factor.
		return (float)(area + NormalizedHeight - BASE_HEIGHT) / area;
	}

	/// <summary>
	/// マイルーム画面で, 上部の景色・トップステータス・ボトムメニューを除いた高さ(960 基準)
	/// </summary>
	public static float getRoomLayoutHeight(bool landscape, bool topStatus = true, bool bottomMenu = true)
	{
		return BASE_HEIGHT - RoomTop(landscape, topStatus) - (bottomMenu ? BottomMenu.BOTTOM_MENU_HEIGHT : 0);
	}

	public static float getRoomCompareAspect(bool landscape, bool topStatus, bool bottomMenu)
	{
		return CompareAspectFromArea((int)getRoomLayoutHeight(landscape, topStatus, bottomMenu));
	}

	/// <summary>
	/// その領域の中心(Top なら上端, Buttom なら下端)の実際の y 座標
	/// </summary>
	public static float getRoomCenterHeight(bool landscape, bool topStatus, bool bottomMenu, AnchorObject.AnchorType type)
	{
		float top = NormalizedHeight / 2f - RoomTop(landscape, topStatus);
		float bottom = -NormalizedHeight / 2f + (bottomMenu ? BottomMenu.BOTTOM_MENU_HEIGHT : 0);
		// (int)type scales the half-span: 0 gives the midpoint, 1 the top edge and -1 the bottom
		// edge. For example, with height 1280, landscape and status bar on and no bottom menu, top
		// is 640-420 = 220, bottom is -640 and the centre is -210.
		return (top + bottom) / 2f + (top - bottom) / 2f * (int)type;
	}

	static int RoomTop(bool landscape, bool topStatus)
	{
		// With both parts on, this is 320+100 = 420.
		return (landscape ? LANDSCAPE_HEIGHT : 0) + (topStatus ? TOP_STATUS_HEIGHT : 0);
	}
}

public enum ResizeAnchor
{
	Top,
	Center,
	Bottom,
}
