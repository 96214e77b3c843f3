/*
 * Builds 3D character models and drives their placement, animation and emoticons.
 * ModelManager.Generate creates an empty root object, instantiates a character prefab from
 * Resources under a chain of intermediate transforms, and exposes position, slope, rotation and
 * scale as properties that each write to their own transform. Animation and emoticon playback each
 * keep a countdown timer that Update reduces every frame, and the IsPlayingFirstCycle properties
 * report whether that timer is still positive. A separate SortingLayer component copies a sorting
 * layer name and order onto every Renderer on its object, both at Awake and whenever inspector
 * values change. NwCmdApplStart is a network command whose execution and data building return
 * fixed results.
 */
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// ExecuteInEditMode makes Awake run in the editor as well, so the sorting values reach the
/// renderers without entering play mode.
/// </summary>
[ExecuteInEditMode]
[RequireComponent (typeof(Renderer))]
public class SortingLayer : MonoBehaviour {


	/// <summary>
	/// Marked with SortingLayerAttribute, the empty PropertyAttribute declared below.
	/// </summary>
	[SortingLayer]
	[SerializeField] string layerName = "Default";
	[SerializeField] int orderInLayer = 0;


	Renderer _renderer;



	/// <summary>
	/// Awake and OnValidate pass the serialized values through the property setters so the
	/// renderers receive them. Assigning the fields directly would only change the stored values.
	/// </summary>
	void Awake () {
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}

	void OnValidate () {
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}


	public string LayerName {
		get {
			return layerName;
		}

		// Applies the value to every Renderer component on this same GameObject, not on its
		// children. For example, two renderers on one object both receive the new layer name.
		set {
			layerName = value;
			Renderer[] rs = GetComponents<Renderer>();
			foreach (Renderer r in rs) {
				r.sortingLayerName = layerName;
			}
		}
	}

	public int OrderInLayer {
		get {
			return orderInLayer;
		}

		// Follows the same pattern as LayerName, but writes sortingOrder instead.
		set {
			orderInLayer = value;
			Renderer[] rs = GetComponents<Renderer>();
			foreach (Renderer r in rs) {
				r.sortingOrder = orderInLayer;
			}
		}
	}
}

class SortingLayerAttribute : PropertyAttribute { 
}
/// <summary>
/// 3Dキャラクターマネージャー
/// モデル（Transform等）基本操作クラス
/// アニメーション再生等の拡張クラスあり
/// </summary>
public class ModelManager : MonoBehaviour {
    //--------------------
    //public
    //--------------------
    /// <summary>
    /// 生成
    /// </summary>
    public static ModelManager Generate(string prefab, Transform parent, bool prefab_name_is_chara_id = false, bool use_lantarel = false)
    {
        // Uses identity rotation for the emoticon base and normal (non-low) display.
        return Generate(prefab, parent, Quaternion.identity, false, prefab_name_is_chara_id, use_lantarel);
    }

    /// <summary>
    /// 生成
    /// </summary>
    public static ModelManager Generate(string prefab, Transform parent,Quaternion cameraRot,bool IsLowDisplay = false, bool prefab_name_is_chara_id = false, bool use_lantarel=false) {

        // Unless prefab_name_is_chara_id is set, the prefab argument is used directly as the
        // prefab name under Resources.
        string prefab_name = prefab;

        //-- キャラIDから生成するかどうか
        if (prefab_name_is_chara_id) {
            // Builds the model name from the character's 3D graphic id, padded to three digits.
            // For example, id 7 becomes "ModelNS007". An id of 0 or below returns null, so callers
            // must handle a null manager.
            var c_row = CharacterData.getRow(prefab);
            if( 0 < c_row.graphic_3d_id ){
                prefab_name = "ModelNS" + c_row.graphic_3d_id.ToString("d3");
            }else{
                Debug.LogWarning("ModelManager.Generate(): this chara have not 3D model!");
                return null;
            }
        }


		// The root object is named after the prefab argument, not the resolved model name.
		// AddComponent runs Awake at once, so the transform chain already exists when Init runs.
		ModelManager c = new GameObject(prefab).AddComponent<ModelManager>();

        // Must be set before Init, because Init reads it to raise the emoticon base.
        c.IsLowDisplay = IsLowDisplay;
		c.Init( GameObject.Instantiate ( Resources.Load<GameObject>("Prefabs/Adventure/Chara/" + prefab_name) ) as GameObject, cameraRot );
		// Assigned after Init through the property, so the root keeps its local position, scale
		// and rotation under the new parent.
		c.parent       = parent;
        // Sends the Stop id to the animator and clears any emoticon, so a new model starts idle.
        c.StopAnim();
        c.StopEmoticon();


        return c;
    }





    /// <summary>
    /// パレント
    /// </summary>
    public Transform parent {
        get {
            return baseTF.parent;
        }
        // Reassigning Transform.parent keeps world-space values by default. Restoring the saved
        // local values keeps the placement relative to the new parent instead.
        set {
            // ローカル座標等を保つ
            Vector3    pos = baseTF.localPosition;
            Vector3  scale = baseTF.localScale;
            Quaternion rot = baseTF.localRotation;

            baseTF.parent = value;

            baseTF.localPosition = pos;
            baseTF.localScale    = scale;
            baseTF.localRotation = rot;
        }
    }

    //--------------------
    //private
    //--------------------
    /// <summary>
    /// Low表示かどうか
    /// </summary>
    bool IsLowDisplay { set; get; }
    
    /// <summary>
    /// Awake and Init build this chain: baseTF (this object) → posTF (position and slope) → rotTF
    /// (rotation and scale) → modelTF. shadowTF sits under posTF. emoticonBaseTF → emoticonMoveTF →
    /// emoticonTF sit beside posTF under baseTF.
    /// </summary>
    Transform  baseTF {set;get;}
    Transform   posTF {set;get;}
    Transform   rotTF {set;get;}
    Transform scaleTF {set;get;}
    Transform modelTF {set;get;}             // 実体Model
    Transform shadowTF {set;get;}             // シャドウ
    Transform emoticonBaseTF {set;get;}      // 吹き出しの方向決定用
    Transform emoticonMoveTF { set; get; }   // 吹き出しの移動移動用
    Transform emoticonTF {set;get;}          // 吹き出し

    /// <summary>
    /// 装備管理したい箇所
    /// </summary>
    public ModelEquipController equipCtrl { get; private set; }

    /// <summary>
    /// Requires a circleShadow child, because Init leaves shadowTF null without one. Reads the
    /// shadow's material, swaps its shader by name and assigns it back.
    /// </summary>
    public void ChangeShadowShader()
    {
        Material shadow_mat = shadowTF.renderer.material;
        shadow_mat.shader = Shader.Find("Unlit/Texture Alpha(TransParent)");
        shadowTF.renderer.material = shadow_mat;
    }

    /// <summary>
    /// 最初の一周を再生中かどうか
    /// </summary>
    public bool IsPlayingFirstCycleAnimNow {
        get {
            // Stays true while the countdown set by StartAnim or by the setter is above zero.
            return 0 < restAnimTime;
        }
        // Setting true takes the remaining part of the current layer-0 state. For example, a
        // length of 2 s at normalizedTime 0.25 gives 1.5 s. Setting false, or setting it with no
        // animator, clears the countdown.
        set {
            if (animator && value) {
                AnimatorStateInfo info = this.animator.GetCurrentAnimatorStateInfo(0);
                this.restAnimTime = info.length * (1f - info.normalizedTime);
            } else {
                this.restAnimTime = 0f;
            }
        }
    }

    /// <summary>
    /// 最初の一周を再生中かどうか
    /// </summary>
    public bool IsPlayingFirstCycleEmoticonNow {
        get {
            return 0 < restEmoticonTime;
        }
        set {
            // Works the same way on the current emoticon's child Animator. With no emoticon shown,
            // it clears the timer.
            if (nowEmoticon && value) {
                AnimatorStateInfo info = nowEmoticon.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0);
                restEmoticonTime = info.length * (1f - info.normalizedTime);
            } else {
                restEmoticonTime = 0f;
            }
        }
    }

    //========================================
    // Awake & Init
    //----------------------------------------
    void Awake() {
        // 基準Trf確保
        baseTF = transform; // 全ての親（初期化情報に戻るTrf）

        // 中間Trf確保（こっちに  global offset, slope 入れてやりました。）
        posTF = new GameObject("pos&slope").transform;
        rotTF = new GameObject("rot&scale").transform;

        // scaleTF is the same transform as rotTF, so rot and scale both act on one node.
        scaleTF = rotTF;

        posTF.parent = baseTF;
        rotTF.parent = posTF;

        //Emoticon用頂点生成
        emoticonBaseTF = new GameObject("EmoticonBase").transform;
        emoticonBaseTF.parent = baseTF;
        emoticonMoveTF = new GameObject("EmoticonMove").transform;
        emoticonMoveTF.parent = emoticonBaseTF;
        emoticonTF = (GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Emoticon/emoticonPos")) as GameObject).transform;
        TransformUtility.SetParent(emoticonTF, emoticonMoveTF);
    }

    void Init(GameObject model, Quaternion cameraRot) {
        // 実体Trf確保
        modelTF = model.transform;
        // Placing the model under rotTF lets it inherit pos, slope, rot and scale.
        modelTF.parent = rotTF;

        // Animator確保
        animator = model.GetComponentInChildren<Animator>();

        // シャドウ確保
        shadowTF = modelTF.FindChild("circleShadow");
        // Moving the shadow up to posTF lets it follow position and slope but not rot. The scale
        // setter copies scale to it separately.
        if (shadowTF != null) {
            shadowTF.parent = posTF;
        }

        // 装備コントローラ取得（装備管理する場所以外はアタッチされていない。即ち NULL になる）
        equipCtrl = model.GetComponentInChildren<ModelEquipController>();

        // The emoticon base takes the camera's world rotation, and the moving node is then turned
        // 180 degrees about Y. The turn multiplies in, so it would stack if Init ran twice.
        emoticonBaseTF.rotation = cameraRot;
        emoticonMoveTF.localRotation *= Quaternion.AngleAxis(180f, Vector3.up);

        // Low display raises the emoticon base by 1.5 units. The pos setter repeats this offset
        // because it overwrites the local position.
        if (IsLowDisplay)
        {
            this.emoticonBaseTF.localPosition += new Vector3(0f, 1.5f, 0f);
        }

    }
    // Awake & Init
    //========================================


    //========================================
    // フレーム毎の更新処理
    //----------------------------------------
    void Update() {
        // アニメーションの残り時間を減らすよーん
        if (0 < restAnimTime) {
            restAnimTime -= Time.deltaTime;
        }

        // 漫符アニメーションの残り時間を減らすよーん
        if (0 < restEmoticonTime) {
            restEmoticonTime -= Time.deltaTime;
        }
    }
    // フレーム毎の更新処理
    //========================================


    //========================================
    // Getter & Setter
    // 使いやすいように TRS でwrapping
    // ばっかり（裏では posTF, rotTF を操作してる）
    //----------------------------------------
    // ローカル位置
    public Vector3 pos {
        get {
            return posTF.localPosition;
        }
        set {
            posTF.localPosition = value;

            //漫符の基準位置はモデルに合わせて移動
            emoticonBaseTF.localPosition = value;

            if (IsLowDisplay)
            {
                this.emoticonBaseTF.localPosition += new Vector3(0f, 1.5f, 0f);
            }

        }
    }

    // グローバル位置
    public Vector3 world_pos {
        get {
            // Read from posTF, so it includes the parents' transforms but not rot or scale.
            return posTF.position;
        }
    }

    // 拡縮
    public Vector3 scale {
        get {
            return scaleTF.localScale;
        }
        set {
            // Writes the same value to rotTF, emoticonMoveTF and the shadow if present, so all
            // three stay the same size.
            scaleTF.localScale = value;

            //漫符もモデルに合わせて拡縮
            emoticonMoveTF.localScale = value;


            if (shadowTF != null) {
                shadowTF.localScale = value;
            }
        }
    }

    // 方向
    public Quaternion rot {
        get {
            return rotTF.localRotation;
        }
        set {
            // Turns only rotTF. The shadow and emoticons keep their orientation.
            rotTF.localRotation = value;
        }
    }

    // 傾斜
    public Quaternion slope {
        get {
            return posTF.localRotation;
        }
        set {
            // Tilts posTF, which carries both model and shadow, and copies the same rotation to
            // emoticonTF.
            posTF.localRotation = value;

            // おまけ処理
            this.emoticonTF.localRotation = value;
        }
    }
    // Getter & Setter
    //========================================


    //========================================
    // アニメーション再生
    // 2014/05/20 ACのレスポンスが悪いので
    //            トリガーによる遷移結果ではなく、アニメーションを直接遷移（固定時間だから結局同じこと）
    //----------------------------------------
    // アニメーショングローバルタイマー
    Animator animator;
    /// <summary>
    /// Seconds left in the first cycle of the current animation. A positive value means it is still
    /// playing.
    /// </summary>
    float    restAnimTime;

    public ModelAnim nowAnimType {get;private set;} //現在のアニメーション属性

    /// <summary>
    /// 現在のアニメーション属性から パラメータを自動的に設定してアニメーション再生する
    /// </summary>
    public void StartAnim(ModelAnim anim) {
        // Warns and returns for an inactive object, since a coroutine cannot start there.
        if (!gameObject.activeSelf) {
            Debug.LogWarning("非アクティブモデルのアニメーションを実行しようとしています。");
            return;
        }

        // 待機時のみ初期化
        if (anim == ModelAnim.Wait) {
            // StopAnim sets nowAnimType to Wait, so the check below then returns. Requesting Wait
            // therefore only stops the animation and clears the timer.
            StopAnim();
        }
       

        // 実行中のアニメーションなら帰る
        if (anim == this.nowAnimType) {
            // Repeating the current animation is ignored, so its timer is not restarted.
            return;
        }

        //----------------------------------------
        // アニメーションを設定
        //----------------------------------------
		nowAnimType = anim;

		// The animator controller picks its state from the integer AnimId parameter.
		animator.SetInteger ("AnimId", (int)anim);

		// A 100 s placeholder keeps IsPlayingFirstCycleAnimNow true until the new state's real
		// length is read.
		restAnimTime = 100f;

		// ステートの反映を待つ（移動したか否かを判断するため）
		int stateHash = animator.GetCurrentAnimatorStateInfo(0).nameHash;
		var coroutine = IEnums.WaitFlag(
			()=>{
				return ! stateHash.Equals(animator.GetCurrentAnimatorStateInfo(0).nameHash);
			},()=>{
				if (animator) {
					restAnimTime = animator.GetCurrentAnimatorStateInfo (0).length;
					Debug.Log( "anim length : "+restAnimTime );
				}
			},true);
		
		StartCoroutine(coroutine);
    }
	
    /// <summary>
    /// 現在のアニメーション属性から パラメータを自動的に設定してアニメーション再生する
    /// </summary>
    public bool StartAnim(string anim) {
        // Converts the name to a ModelAnim value. An unknown name returns false and leaves the
        // animation unchanged.
        var converter = EnumConverter<ModelAnim>.GetConverter;
        if (converter.Contains(anim)) {
            StartAnim(converter[anim]);
			return true;
		}

		return false;
    }

    /// <summary>
    /// 現在のアニメーションを初期化する
    /// </summary>
    public void StopAnim() {
        // Records Wait as the current type but sends the Stop id. The animator check allows calls
        // before Init.
        nowAnimType = ModelAnim.Wait;

		if (animator) {
			animator.SetInteger ("AnimId", (int)ModelAnim.Stop);
		}

		restAnimTime = 0;
    }

    /// <summary>
    /// アニメーションの経過度合を返す
    /// </summary>
    public float GetPlayingAnimProgress() {
        float rate = 1.0f;

        if (null != this.animator) {
            // normalizedTime counts loops in its integer part, so values above 1 mean the state
            // has looped. Returns 1 when there is no animator.
            rate = this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }

        return rate;
    }
    // アニメーション再生
    //========================================
     
    



    //========================================
    // 漫符再生
    //========================================
    Transform nowEmoticon = null;  // 再生中の漫符インスタンス
    /// <summary>
    /// Uses the same 100 s placeholder scheme as restAnimTime, read by
    /// IsPlayingFirstCycleEmoticonNow.
    /// </summary>
    float    restEmoticonTime;    // 漫符の残り再生時間
    public EmoticonType     nowEmoticonType { get; private set; }    // 現在再生中の漫符表示
    public EmoticonPosition nowEmoticonPos { get; private set; }     // 現在再生中の漫符表示ポジション
    
    /// <summary>
    /// 漫符を再生
    /// </summary>
    public void StartEmoticon(EmoticonType emoticon, EmoticonPosition position, bool IsSideView) {
        if (!gameObject.activeSelf) {
            Debug.LogWarning("非アクティブモデルの漫譜を実行しようとしています。");
            return;
        }

        // 被りは不可
        if (emoticon == nowEmoticonType && position == nowEmoticonPos) {
            return;
        }

        StopEmoticon(); // 前回再生を消して

        // Enum value 0 only clears the current emoticon.
        if (0 == (int)emoticon) {
            return;
        }

        nowEmoticonType = emoticon;
        nowEmoticonPos = position;

        // パスを作ってやる
        var path = string.Format("Prefabs/Emoticon/emoticon{0:D2}", (int)emoticon - 400);

        // トランスフォームを拾って…
        Transform posTf = Util.Find(gameObject, "emoticon_" + (IsSideView ? "Side" : "Top") + position, true).transform;

        // インスタンス化する
        var prefab = Resources.Load<GameObject>(path);
        nowEmoticon = (GameObject.Instantiate(prefab) as GameObject).transform;
        TransformUtility.SetParent(nowEmoticon, posTf, prefab);

        // マテリアル、レイヤー設定
        EmoticonSettingRecursively(nowEmoticon,null, this.baseTF.gameObject.layer);

        // 親をくっつけて…
        nowEmoticon.parent = emoticonBaseTF;

        // 回転して…
        nowEmoticon.localRotation = Quaternion.identity;
        if (position == EmoticonPosition.ML || position == EmoticonPosition.TL) {
            nowEmoticon.localRotation *= Quaternion.AngleAxis(180f, Vector3.up);
        }

        // 最後に親をくっつけて
        nowEmoticon.parent = posTf;

        // 残り時間の計算
        // とても遅い処理だが、そんなシートアニメないはずと信じて……
        restEmoticonTime = 100;

        this.StartCoroutine(IEnums.NextFrame(()=>{
            // Skips the update if the emoticon was destroyed before the next frame.
            if(nowEmoticon)
                restEmoticonTime = nowEmoticon.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).length;
        }));
    }

    /// <summary>
    /// 漫符用，レイヤー・shader設定（再帰用）
    /// </summary>
    void EmoticonSettingRecursively(Transform tf,Material mat, int layer) {
        foreach (Transform child in tf) {
            Renderer render = child.renderer;
            if (render) {
                if (mat == null) {
                    mat = render.material;
                }
                render.material = mat;
            }

            child.gameObject.layer = layer;

            EmoticonSettingRecursively(child, mat, layer);
        }
    }

    public bool StartEmoticon(string emoticon, string position, bool IsSideView) {

        var emoticonConverter = EnumConverter<EmoticonType>.GetConverter;
        var positionConverter = EnumConverter<EmoticonPosition>.GetConverter;

        // Both names must convert, or nothing changes and the method returns false.
        if (emoticonConverter.Contains(emoticon) && positionConverter.Contains(position)) {
            StartEmoticon(emoticonConverter[emoticon], positionConverter[position], IsSideView);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 表示中の漫符を消す
    /// </summary>
    public void StopEmoticon() {
        // Sets the type to Stop but keeps nowEmoticonPos.
        if (nowEmoticon) {
            GameObject.Destroy(nowEmoticon.gameObject);
            nowEmoticon = null;
        }
        restEmoticonTime = 0f;
        nowEmoticonType = EmoticonType.Stop;
    }
    // 漫符再生
    //========================================



}

/// <summary>
/// ExecCmd sends nothing and reports Requested. MakeData returns 0, which Parse treats as a
/// successful response.
/// </summary>
public class NwCmdApplStart : NwCmdBase
{

    public NwCmdApplStart()
        : base()
    {

    }

    public NwCmdRequestResult ExecCmd(bool _use_dafault_try_count = true)
    {
        return NwCmdRequestResult.Requested;
    }

    protected override int MakeData(LitJson.JsonData data, string original = null)
    {
        return 0;
    }
}
