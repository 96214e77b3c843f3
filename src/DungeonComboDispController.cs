/*
 * Shows the floating combo counter and the all-correct "perfect" banner over the dungeon view.
 * Awake publishes the component as a static Instance, and Start runs Init, which finds the
 * LabelRoot child and looks up objects under Seq_Adventure.DungeonPanelRoot. DispCombo and
 * DispComboPerfect each build a ComboParent under LabelRoot, instantiate label_prefab under it,
 * position it and play a sound effect. Each then starts a coroutine that plays an Animator state
 * and destroys that parent after one second. Every parent is also stored in label_lists so
 * DestroyAll can remove them early; parents the coroutines destroyed stay listed until DestroyAll
 * clears the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//コンボ数を表示する、UIを管理する
public class DungeonComboDispController : MonoBehaviour {

	//呼び出しやすい様に、インスタンスを作っておく。
	private static DungeonComboDispController instance = null;
	/// <summary>
	/// Holds the most recently awakened component, and is null until some Awake has run.
	/// </summary>
	public static DungeonComboDispController Instance{ get{ return instance; } }

	//UILabelやTweenを配置する親オブジェクト
	private GameObject go_label_root;

	//キャラカメラ
	private Camera chara_camera;
	//先生のModel
	private Transform tr_teacher;

	//コンボを表示するオブジェクトのPrefab
	public GameObject label_prefab;	

	//コンボを表示するオブジェクトのリスト
	private List<GameObject> label_lists = new List<GameObject>();

	/// <summary>
	/// Awake this instance.
	/// awakeで、インスタンスを作成しておく。
	/// </summary>
	void Awake()
	{
		// Set in Awake rather than Start, so other components can reach Instance during their own
		// Start.
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// DispCombo and DispComboPerfect do nothing until this has found go_label_root, since both
		// check it for null.
		Init ();
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// Init this instance.
	/// 初期化処理
	/// </summary>
	private void Init()
	{
		//既存のリストは空にする。
		label_lists.Clear();

		//ルートオブジェクトを取得する
		go_label_root = transform.FindChild("LabelRoot").gameObject;

		//キャラカメラを取得する
		GameObject go = Util.Find(Seq_Adventure.DungeonPanelRoot, "Chara3D/MapCamera/Char Camera", true);
		// A missing object leaves the field unchanged instead of failing.
		if (null != go) {
			chara_camera = go.GetComponent<Camera>();
		}
		
		//先生のモデルを取得する
		go = Util.Find(Seq_Adventure.DungeonPanelRoot, "Chara3D/Model/SinanyakuRoot", true);
		if (null != go) {
			tr_teacher = go.transform;
		}
	}

	/// <summary>
	/// Disps the combo.
	/// 引数の情報からコンボ表示をおこなう
	/// </summary>
	/// <returns><c>true</c>, if combo was disped, <c>false</c> otherwise.</returns>
	/// <param name="_is_trace_teacher">If set to <c>true</c> is trace teacher.</param>
	/// <param name="_panel_x">_panel x.</param>
	/// <param name="_panel_y">_panel y.</param>
	public bool DispCombo(bool _is_trace_teacher, int _panel_x, int _panel_y)
	{
		//表示に成功したかどうか
		bool disp = false;

		//コンボ数に対応したSEを配列にしておく。
		SoundUtil.SE[] SeArray = new SoundUtil.SE[]  {
			SoundUtil.SE.se102,
			SoundUtil.SE.se103,
			SoundUtil.SE.se104,
			SoundUtil.SE.se105,
			SoundUtil.SE.se106,
			SoundUtil.SE.se107,
			SoundUtil.SE.se108,
		};

		//引数に成功して、ルートオブジェクトがあり、prefabがちゃんと入っていて、コンボが続いている時、
		if (null != go_label_root && null != label_prefab && TeacherData.Combo > 1) {

			//コンボ用のルートオブジェクトを作成する。
			GameObject goParent = new GameObject("ComboParent");
			// Reached only when TeacherData.Combo is at least 2, which the sound lookup below
			// relies on: Combo 2 picks the first SeArray entry and each further combo the next
			// one, e.g. Combo 5 picks se105.
			Util.AddChildIdentity(go_label_root, goParent, true);
			
			//コンボを表示するlabelを作成する。
			GameObject goLabel = NGUITools.AddChild(goParent, label_prefab);
			goLabel.name = "LabelCombo";


			//作成できている時、
			if (null != goLabel) {

				//作成したルートの座標を調整する
				Vector3 pos = Seq_Adventure.Instance.GetRoomPanelPosition(_panel_x, _panel_y, main.Instance.main_camera, go_label_root);
				// The panel position comes from Seq_Adventure in LabelRoot's space; z is forced to
				// -0.5, while the perfect banner uses -0.6.
				pos.z = -0.5f;
				// The position is set on the parent, so the prefab's own local offset stays
				// relative to this point.
				goParent.transform.localPosition = pos;

				//リストに射込んで、破棄できるようにしておく。
				label_lists.Add(goParent);

				//リストに射込んだ順番が壊れない＆コンボ数に対応したSEを鳴らす。
				SoundUtil.soundUtil.PlaySe(SeArray[TeacherData.Combo - 2], false);

				//完了時にcomboLabelが破棄されるコルーチンを開始する
				StartCoroutine(dispCombo(goParent, _is_trace_teacher));

				//成功したのでtrue
				disp = true;
			}
		}

		// True only when a label was created and its coroutine started; a Combo of 0 or 1 returns
		// false and creates nothing.
		return disp;
	}

	/// <summary>
	/// Disps the combo.
	/// コルーチンで初期アニメーションの終了時にlabelを破棄する
	/// </summary>
	/// <returns>The combo.</returns>
	/// <param name="_go">_go.</param>
	/// <param name="_is_trace_teacher">If set to <c>true</c> is trace teacher.</param>
	private IEnumerator dispCombo(GameObject _go, bool _is_trace_teacher)
	{
		//UILabelを取得する
		UILabel lbl = _go.GetComponentInChildren<UILabel>();
		
		//取得に成功した時、
		if (null != lbl) {
			
			//表示するコンボ数を指定する。
			if (TeacherData.Combo > 0) {
				// Shows one less than TeacherData.Combo, so the first display (Combo 2) reads 1;
				// the count is read once, when the coroutine starts.
				lbl.text = (TeacherData.Combo-1).ToString();
			}
			
			//表示用のanimatorを取得して、normalアニメを再生。
			Animator anim = _go.GetComponentInChildren<Animator>();
			// The "normal" state is played only if the prefab carries an Animator; otherwise the
			// label stays static until it is destroyed.
			if (null != anim) {
				anim.Play("normal");
			}
			
			//１秒待つ
			yield return new WaitForSeconds(1.0f);

			//破棄する
			Destroy(_go);
		}
	}

	/// <summary>
	/// Determines whether this instance is combo perfect.
	/// 全問正解かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is combo perfect; otherwise, <c>false</c>.</returns>
	public bool IsComboPerfect()
	{
		//最終ステップに到達 && 8問連続正解 = 全問正解
		//※はじめに不正解の問題がある時、LastComboが途切れるようにしている。
		return (TeacherData.adventureTeacherData.stepNow == 10)
				&& (TeacherData.LastCombo == 8);
	}

	/// <summary>
	/// 全問正解の表示をおこなう
	/// </summary>
	public void DispComboPerfect(int _panel_x, int _panel_y)
	{
		//コンボ用の親が作れて、prefabが取得出来ているとき、
		if (null != go_label_root && null != label_prefab) {

			//コンボ用のルートオブジェクトを作成する。
			GameObject go = new GameObject("ComboParent");
			// Unlike DispCombo, this is not gated on TeacherData.Combo; callers decide when to
			// show it, e.g. after IsComboPerfect.
			Util.AddChildIdentity(go_label_root, go, true);
			
			//コンボを表示するlabelを作成する。
			GameObject goLabel = NGUITools.AddChild(go, label_prefab);
			goLabel.name = "LabelCombo";

			//作成できている時、
			if (null != goLabel) {

				//一番最初はキャラカメラの真ん中に配置する。
				Vector3 v_pos = main.Instance.main_camera.ScreenToWorldPoint(new Vector3(AspectLayout.ScreenWidth/2f, AspectLayout.ScreenWidth/2f, 0));
				// The screen point goes through the main camera into world space and is set as a
				// world position; the z set next is in the parent's local space.
				go.transform.position = v_pos;
				//z軸を調整。
				go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -0.6f);

				//リストに射込む
				label_lists.Add(go);
				
				//コンボ数に対応したSEを鳴らす。
				SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se113, false);
				
				//完了時にcomboLabelが破棄されるコルーチンを開始する
				StartCoroutine(dispComboPerfect(go, goLabel));
			}
		}
	}

	/// <summary>
	/// 全問正解の表示コルーチン
	/// </summary>
	/// <returns>The combo perfect.</returns>
	/// <param name="_go">_go.</param>
	private IEnumerator dispComboPerfect(GameObject _go, GameObject _go_label_combo)
	{
		//animatorを取得する
		Animator anim = _go.GetComponentInChildren<Animator>();
		
		//取得に成功した時、
		if (null != anim) {
			
			//表示用のanimatorを取得して、Perfectアニメを再生。
			anim.Play("perfect");
		}
		
		//１秒待つ
		yield return new WaitForSeconds(1.0f);

		//ログ用
		debug_log_out(_go, _go_label_combo);

		//破棄する
		Destroy(_go);
	}

	/// <summary>
	/// リストにある全てを破棄する
	/// </summary>
	public void DestroyAll()
	{
		// Parents already destroyed by the display coroutines are still in the list at this point.
		foreach(GameObject _go in label_lists) {
			Destroy (_go);
		}
		//コンボ演出が終わって破棄するため、リストを消しておく
		label_lists.Clear ();
	}



	/// <summary>
	/// Collects the local position, Euler rotation and scale of five objects: this component, its
	/// LabelRoot, the combo parent, the label, and the label's child "perfect". Each missing object
	/// is reported as zero vectors, and everything is written as one Debug.Log message. Only
	/// dispComboPerfect calls it, after its one-second wait and before the destroy.
	/// </summary>
	private void debug_log_out(GameObject _go_ComboParent, GameObject _go_LabelCombo)
	{
		Vector3 v_slot_pos = Vector3.zero;
		Vector3 v_slot_rot = Vector3.zero;
		Vector3 v_slot_scl = Vector3.zero;

		GameObject go = gameObject;
		if (null != go) {
			v_slot_pos = go.transform.localPosition;
			// Unity reports Euler angles in the 0 to 360 range, so a slight negative tilt logs as
			// a value near 360.
			v_slot_rot = new Vector3(go.transform.localRotation.eulerAngles.x, go.transform.localRotation.eulerAngles.y, go.transform.localRotation.eulerAngles.z);
			v_slot_scl = go.transform.localScale;
		}

		Vector3 v_combo_root_pos = Vector3.zero;
		Vector3 v_combo_root_rot = Vector3.zero;
		Vector3 v_combo_root_scl = Vector3.zero;

		go = Util.Find(gameObject, "LabelRoot", false);
		if (null != go) {
			v_combo_root_pos = go.transform.localPosition;
			v_combo_root_rot = new Vector3(go.transform.localRotation.eulerAngles.x, go.transform.localRotation.eulerAngles.y, go.transform.localRotation.eulerAngles.z);
			v_combo_root_scl = go.transform.localScale;
		}



		Vector3 v_combo_parent_pos = Vector3.zero;
		Vector3 v_combo_parent_rot = Vector3.zero;
		Vector3 v_combo_parent_scl = Vector3.zero;

		if (null != _go_ComboParent) {
			v_combo_parent_pos = _go_ComboParent.transform.localPosition;
			v_combo_parent_rot = new Vector3(_go_ComboParent.transform.localRotation.eulerAngles.x, _go_ComboParent.transform.localRotation.eulerAngles.y, _go_ComboParent.transform.localRotation.eulerAngles.z);
			v_combo_parent_scl = _go_ComboParent.transform.localScale;
		}



		Vector3 v_combo_pos = Vector3.zero;
		Vector3 v_combo_rot = Vector3.zero;
		Vector3 v_combo_scl = Vector3.zero;

		if (null != _go_LabelCombo) {
			v_combo_pos = _go_LabelCombo.transform.localPosition;
			v_combo_rot = new Vector3(_go_LabelCombo.transform.localRotation.eulerAngles.x, _go_LabelCombo.transform.localRotation.eulerAngles.y, _go_LabelCombo.transform.localRotation.eulerAngles.z);
			v_combo_scl = _go_LabelCombo.transform.localScale;
		}


		Vector3 v_perfect_pos = Vector3.zero;
		Vector3 v_perfect_rot = Vector3.zero;
		Vector3 v_perfect_scl = Vector3.zero;

		go = Util.Find(_go_LabelCombo, "perfect", false);
		if (null != go) {
			v_perfect_pos = go.transform.localPosition;
			v_perfect_rot = new Vector3(go.transform.localRotation.eulerAngles.x, go.transform.localRotation.eulerAngles.y, go.transform.localRotation.eulerAngles.z);
			v_perfect_scl = go.transform.localScale;
		}


		// ToString("f") prints fixed-point numbers with the current culture's default number of
		// decimals, usually two.
		Debug.Log (" ------Slot info-------\n" +
			"        ------ComboCount info-------\n" + 
			"        ComboCount_pos:     x=" + v_slot_pos.x.ToString("f") + " y=" + v_slot_pos.y.ToString("f") + " z=" + v_slot_pos.z.ToString("f") +"\n" +
			"        ComboCount_rot:     x=" + v_slot_rot.x.ToString("f") + " y=" + v_slot_rot.y.ToString("f") + " z=" + v_slot_rot.z.ToString("f") +"\n" +
			"        ComboCount_scl:     x=" + v_slot_scl.x.ToString("f") + " y=" + v_slot_scl.y.ToString("f") + " z=" + v_slot_scl.z.ToString("f") +"\n" +
			"        ------LabelRoot info-------\n" +
			"        LabelRoot_pos:     x=" + v_combo_root_pos.x.ToString("f") + " y=" + v_combo_root_pos.y.ToString("f") + " z=" + v_combo_root_pos.z.ToString("f") +"\n" +
			"        LabelRoot_rot:     x=" + v_combo_root_rot.x.ToString("f") + " y=" + v_combo_root_rot.y.ToString("f") + " z=" + v_combo_root_rot.z.ToString("f") +"\n" +
			"        LabelRoot_scl:     x=" + v_combo_root_scl.x.ToString("f") + " y=" + v_combo_root_scl.y.ToString("f") + " z=" + v_combo_root_scl.z.ToString("f") +"\n" +
			"        ------ComboParent info-------\n" +
			"        ComboParent_pos:     x=" + v_combo_parent_pos.x.ToString("f") + " y=" + v_combo_parent_pos.y.ToString("f") + " z=" + v_combo_parent_pos.z.ToString("f") +"\n" +
			"        ComboParent_rot:     x=" + v_combo_parent_rot.x.ToString("f") + " y=" + v_combo_parent_rot.y.ToString("f") + " z=" + v_combo_parent_rot.z.ToString("f") +"\n" +
			"        ComboParent_scl:     x=" + v_combo_parent_scl.x.ToString("f") + " y=" + v_combo_parent_scl.y.ToString("f") + " z=" + v_combo_parent_scl.z.ToString("f") +"\n" +
			"        ------LabelCombo info-------\n" +
			"        LabelCombo_pos:     x=" + v_combo_pos.x.ToString("f") + " y=" + v_combo_pos.y.ToString("f") + " z=" + v_combo_pos.z.ToString("f") +"\n" +
			"        LabelCombo_rot:     x=" + v_combo_rot.x.ToString("f") + " y=" + v_combo_rot.y.ToString("f") + " z=" + v_combo_rot.z.ToString("f") +"\n" +
			"        LabelCombo_scl:     x=" + v_combo_scl.x.ToString("f") + " y=" + v_combo_scl.y.ToString("f") + " z=" + v_combo_scl.z.ToString("f") +"\n" +
			"        ------Perfect info-------\n" +
			"        Perfect_pos:     x=" + v_perfect_pos.x.ToString("f") + " y=" + v_perfect_pos.y.ToString("f") + " z=" + v_perfect_pos.z.ToString("f") +"\n" +
			"        Perfect_rot:     x=" + v_perfect_rot.x.ToString("f") + " y=" + v_perfect_rot.y.ToString("f") + " z=" + v_perfect_rot.z.ToString("f") +"\n" +
			"        Perfect_scl:     x=" + v_perfect_scl.x.ToString("f") + " y=" + v_perfect_scl.y.ToString("f") + " z=" + v_perfect_scl.z.ToString("f") +"\n"
		);
	}
}
