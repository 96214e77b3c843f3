using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダンジョンの報酬で取得したガッツを表示する、UI管理
/// </summary>
public class DungeonGutsIncDecDispController : MonoBehaviour {
	
	//呼び出しやすい様に、インスタンスを作っておく。
	private static DungeonGutsIncDecDispController instance = null;
	
	/// <summary>
	/// インスタンス.
	/// </summary>
	public static DungeonGutsIncDecDispController Instance {
		get {
			return instance;
		}
	}

	//ガッツを表示するオブジェクトのPrefab
	public GameObject label_prefab;

	//addで表示したリストのオブジェクト
	private List<GameObject> label_lists = new List<GameObject>();

	//ガッツを表示するオブジェクトの親
	private GameObject go_label_root;

	//キャラクターのカメラ
	private Camera chara_camera;
	
	/// <summary>
	/// インスタンスをawake
	/// </summary>
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// スタート
	/// </summary>
	void Start()
	{
		Init ();
	}
	
	/// <summary>
	/// アップデート
	/// </summary>
	void Update()
	{

	}


	/// <summary>
	/// initialize this instance.
	/// 初期化する
	/// </summary>
	private void Init()
	{
		//既存のリストは空にする。
		label_lists.Clear();

		//ルートオブジェクトを取得する
		go_label_root = transform.FindChild("LabelRoot").gameObject;
		
		//キャラカメラを取得する
		GameObject go = Util.Find(Seq_Adventure.DungeonPanelRoot, "Chara3D/MapCamera/Char Camera", true);
		if (null != go) {
			chara_camera = go.GetComponent<Camera>();
		}
	}

	/// <summary>
	/// Gets the guts.
	/// 引数に合わせて。ガッツの消費・加算をする
	/// </summary>
	/// <param name="_guts">_guts.</param>
	/// <param name="_is_trace_teacher">If set to <c>true</c> is trace teacher.</param>
	public void GetGuts(int _guts, bool _is_trace_teacher, bool _is_dec)
	{
		//ルートオブジェクトと、Prefabがあるとき、
		if (null != go_label_root && null != label_prefab) {
			//マイナスでない時　：　　プレイヤーのガッツ　＋　増減ガッツ　＞　プレイヤーの最大ガッツ
			//減算指定の時は、正の値を減らす量として扱う
			int _delta = (_is_dec && 0 <= _guts) ? -_guts : _guts;
			if (((int)HeroData.userData.guts + _delta) > HeroData.userData.guts_max) {

				//マイナスでない時　：　　プレイヤーの最大ガッツ　－　プレイヤーのガッツ
				_guts = HeroData.userData.guts_max - (int)HeroData.userData.guts;
				
				//マイナスの時　：　　プレイヤーのガッツ　＋　増減ガッツ　＜　０
			} else if (((int)HeroData.userData.guts + _delta) < 0) {

				//マイナスでない時　：　　プレイヤーのガッツ　×　（−１）
				_guts = (_delta != _guts) ? (int)HeroData.userData.guts : (int)HeroData.userData.guts * -1;
			}

			//ガッツの増減を表示するlabelを作成する。
			GameObject go = NGUITools.AddChild(go_label_root, label_prefab);
			go.name = "LabelGutsIncDec";


			//作成できている時、
			if (null != go) {

				//リストに射込んでおく
				label_lists.Add (go);
			
				//表示コルーチン
				StartCoroutine(gutsDisp(go, _guts, _is_trace_teacher, _is_dec));
			}
		}
	}
	
	/// <summary>
	/// コルーチン
	/// 引数のガッツ値でアニメーションさせる。
	/// </summary>
	/// <returns>The disp.</returns>
	/// <param name="_go">_go.</param>
	/// <param name="_guts">_guts.</param>
	/// <param name="_is_trace_teacher">If set to <c>true</c> is trace teacher.</param>
	private IEnumerator gutsDisp(GameObject _go, int _guts, bool _is_trace_teacher, bool _is_dec)
	{
		// Gains rise from 0 to 50; any loss falls from 50 to 0.
		float org_pos = ((0 <= _guts && !_is_dec) ? 0f : 50f);
		float trg_pos = ((0 <= _guts && !_is_dec) ? 50f : 0f);

		//ガッツを表示するラベルを取得する
		UILabel lbl = _go.GetComponentInChildren<UILabel>();

		//取得に成功した時
		if (null != lbl) {

			//最初の色
			Color col = Color.red;

			//増やすので
			//0以上の時
			if (0 <= _guts && !_is_dec) {
				
				//たんさんぷらさ
				lbl.text = "[00FF00]+" + _guts.ToString();
				
				//色も上げる
				col = Color.green;
				
			//減らすので
			//0以上の時
			} else if (0 <= _guts) {

				//１回消費で
				lbl.text = "[FF0000]-" + _guts.ToString();
				
			//0未満の時
			} else {
				
				//最初はそのままガッツを表示する（-x）
				lbl.text = "[FF0000]" + _guts.ToString();
			}

			//色
			lbl.effectColor = col;

			//最初は見えなくしておく
			lbl.color = new Color(lbl.color.r, lbl.color.g, lbl.color.b, 0);


			//MEMO:ガツ減算時に、ベッドの下からガチャッとなるとおかしいので
			//新しいパラメータを渡している
				//最初の高さを設定しておく
				lbl.transform.localPosition = new Vector3 (lbl.transform.localPosition.x, org_pos, lbl.transform.localPosition.z);


			//ガッツの増減を表示し、その後に消すという動作のアニメーションをさせる。
			UITweener tw = TweenAlpha.Begin(lbl.gameObject, 1.0f, 1.0f);
			TweenPosition.Begin(lbl.gameObject, 1.0f, new Vector3(lbl.transform.localPosition.x, trg_pos, lbl.transform.localPosition.z));


			//アニメーションが終了したことを格納しておく
			bool is_finish = false;
			
			//アニメーションが終わった時
			tw.SetOnFinished(() => is_finish = true);

			//nullチェック
			//ルートオブジェクトを取得する
			if (null == go_label_root) {
				go_label_root = transform.FindChild("LabelRoot").gameObject;
			}
			
			//nullチェック
			//キャラカメラを取得する
			if (null == chara_camera) {
				GameObject go = Util.Find(Seq_Adventure.DungeonPanelRoot, "Chara3D/MapCamera/Char Camera", true);
				if (null != go) {
					chara_camera = go.GetComponent<Camera>();
				}
			}


			//-------スクリーン座標上に表示する為-------

			//一番最初のガッツ減算エフェクトがUI類と被る時にエラー吐くのでそれをなくす。
			if (!_is_trace_teacher && null != chara_camera && null != go_label_root && null != _go) {

				//先生の座標(world)をキャラカメラ上の座標(screen)に変換する
				Vector3 pos = chara_camera.WorldToScreenPoint(TeacherData.teacherData.GetTeacherWorldPosition());
				//スクリーン座標をワールド座標に変換する
				pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

				//座標を設定する。
				pos.z = 0f;
				// The screen point from the character camera is turned into a world point by the
				// UI camera and then into LabelRoot's local space.
				_go.transform.localPosition = go_label_root.transform.InverseTransformPoint(pos);
			}



			//アニメーションが終了していない間は
			while (!is_finish) {

				//-------先生の座標に表示する為-------
				//一番最初のガッツ減算エフェクトがUI類と被る時にエラー吐くのでそれをなくす。
				if (_is_trace_teacher && null != chara_camera && null != go_label_root && null != _go) {

					//先生の座標(world)をキャラカメラ上の座標(screen)に変換する
					Vector3 pos = chara_camera.WorldToScreenPoint(TeacherData.teacherData.GetTeacherWorldPosition());
					//スクリーン座標をワールド座標に変換する
					pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

					//座標を設定する。
					pos.z = 0f;
					_go.transform.localPosition = go_label_root.transform.InverseTransformPoint(pos);
				}

				//1フレーム待つ
				yield return null;
			}
			

			//アニメが終わったので、破棄する。
			Destroy (_go);
		}
	}

	/// <summary>
	/// Destroys all.
	/// リストにある全てを破棄する
	/// </summary>
	public void DestroyAll()
	{
		foreach(GameObject _go in label_lists) {
			Destroy (_go);
		}
		label_lists.Clear();
	}
}
