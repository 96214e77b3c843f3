/*
 * Finds where a 2D line segment crosses another segment or the edges of a Rect. A debug component
 * runs the rectangle test on demand and draws the segment and rect as GUI buttons.
 */
using UnityEngine;

//2D線分の当たり判定を行い、当たっていればその位置を返す
public struct LineSegment
{
	private const float eps = 1e-5f;
	/// <summary>
	/// begin is set before end because the end setter stores vec relative to the current begin.
	/// </summary>
	public LineSegment(Vector2 begin, Vector2 end) : this() { this.begin = begin; this.end = end; }
	public Vector2 begin{ get; set; }
	public Vector2 vec{ get; set; }
	public Vector2 end{
		get {
			return this.begin + this.vec;
		}
		set {
			this.vec = value - this.begin;
		}
	}
	
	//外積
	private static float Cross(Vector2 v1, Vector2 v2)
	{
		return v1.x * v2.y - v1.y * v2.x;
	}
	
	//2D線分と2D線分の判定
	public static Vector2? HitCheck(LineSegment seg1, LineSegment seg2)
	{
		Vector2 v = seg2.begin - seg1.begin;
		float v12 = Cross(seg1.vec, seg2.vec);
		//平行
		if(v12 == 0) return null;
		
		float v1 = Cross(v, seg1.vec);
		float v2 = Cross(v, seg2.vec);
		// Example: seg1 (0,0)->(2,2), seg2 (0,2)->(2,0): v=(0,2), v12=-8, v1=-4, v2=-4, so
		// t1=t2=0.5 and the hit is (1,1).
		float t1 = v2 / v12;
		float t2 = v1 / v12;
		
		//衝突位置を決める媒介変数が、どちらかの0～1に収まっていない場合は衝突していない
		if(t1+eps < 0 || t1-eps > 1 || t2+eps < 0 || t2-eps > 1) return null;
		
		return seg1.begin + seg1.vec * t1;
	}
	
	//2D線分と四角形の判定
	public static Vector2? HitCheck(LineSegment seg, Rect rect)
	{
		Vector2 min = rect.min;
		Vector2 max = rect.max;
		
		LineSegment[] segs = new LineSegment[] {
			new LineSegment(new Vector2(min.x, min.y), new Vector2(min.x, max.y)),
			new LineSegment(new Vector2(min.x, min.y), new Vector2(max.x, min.y)),
			new LineSegment(new Vector2(max.x, max.y), new Vector2(min.x, max.y)),
			new LineSegment(new Vector2(max.x, max.y), new Vector2(max.x, min.y)),
		};
		
		// The first edge hit in this fixed order is returned, not necessarily the one nearest
		// seg.begin. A segment lying wholly inside the rect crosses no edge and returns null.
		for(int i = 0 ; i < 4 ; ++i){
			Vector2? check_pos = HitCheck(seg, segs[i]);
			if(check_pos != null) return check_pos;
		}
		
		return null;
	}
}

//デバッグ用
public class LineSeg : MonoBehaviour
{
	public bool apply;
	public Vector2 begin = new Vector2(140,200);
	public Vector2 end = new Vector2(300, 400);
	public Rect rect = new Rect(170,50,200,200);
	
	void Update ()
	{
		if(!apply) return;
		
		apply = false;
		Debug.Log(LineSegment.HitCheck(new LineSegment(begin, end), rect));
	}
	
	void OnGUI()
	{
		GUI.Button(rect, string.Empty);
		
		// Draws ten 1x1 buttons spaced a tenth of the segment apart, starting at begin and
		// stopping short of end.
		Vector2 adder = (end-begin) / 10;
		Vector2 pos = begin;
		for(int i = 0 ; i < 10 ; ++i){
			GUI.Button(new Rect(pos.x, pos.y, 1, 1), string.Empty);
			pos += adder;
		}
	}
}
