/*
 * Runs a 3D battle view that sits inside a 2D HUD frame. Init lays out the HUD pieces for the
 * screen height, creates the battle camera from a prefab and hides everything. BattleStart shows
 * the view and opens the frame. It fits the 3D camera's viewport to the frame corners, starts the
 * monster and the hero, and plays the encounter messages. BattleWin and BattleLose play the result
 * and then call BattleFinish, which snaps the layout back and hides the view again. A guts gauge
 * is redrawn every frame from guts_gage_target, which SetGutsGage and animGutsGauge change. Init
 * must run first, because later methods use what it finds without null checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class Battle3DManager : MonoBehaviour
{
    /// <summary>
    /// Local x distance added to the menu button's default position to get its hidden position in
    /// Init; ShowMenuButton tweens between the two positions.
    /// </summary>
    private const float menu_button_hide_distance = 200.0f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; a second instance of this component overwrites it.
    /// </summary>
    private static Battle3DManager instance = null;
    public static Battle3DManager Instance { get { return instance; } }

    public GameObject go_camera_prefab;
    public Camera camera_battle3D;
    public BattleFieldManager battle_field_manager;
    public BattleHeroManager battle_hero_manager;
    public BattleMonsterManager battle_monster_manager;
    /// <summary>
    /// Rows are camera states: row 0 is used by StartIdleCameraAnim, row 1 on battle start and row
    /// 2 by StartDamageCameraAnim. The column is monster_size - 1 (GetCameraAngle gives 1 or 2).
    /// </summary>
    int[,] monster_anim_id = new int[,]{

        {10, 20},
        {11, 21},
        {12, 22},
    };
    /// <summary>
    /// Column index plus one for monster_anim_id, taken from GetCameraAngle in StartAnimation; the
    /// default of 1 selects column 0 before any battle has started.
    /// </summary>
    int monster_size = 1;

    GameObject go_HUD_root;
    Camera camera_HUD;

    /// <summary>
    /// World-space corners of the HUD camera's viewport at its near clip plane, computed in Init;
    /// only the top-left corner is used, to place the guts meter.
    /// </summary>
    public Vector3 HUD_camera_tl_wpos, HUD_camera_tr_wpos, HUD_camera_bl_wpos, HUD_camera_br_wpos;

    GameObject go_guts_meter_root;
    GameObject guts_gage;
    MeshRenderer guts_gage_mesh;
    /// <summary>
    /// Local y of the guts meter outside battle; BattleFinish tweens back to it, and StartAnimation
    /// derives the battle y from it on some screens.
    /// </summary>
    float guts_default_pos_y;
    /// <summary>
    /// Horizontal texture offset that scrolls the gauge texture, kept in [0,1) by setGutsGaugeMain.
    /// </summary>
    float guts_gage_u = 0.0f;
    /// <summary>
    /// Value the gauge draws, as a share of the current monster's hp_guts.
    /// </summary>
    int guts_gage_target = 0;

    public GameObject go_effect_root;
    /// <summary>
    /// Animator from the instantiated camera prefab; its "cameraBattle" integer takes values from
    /// monster_anim_id.
    /// </summary>
    Animator camera_anim = null;

    public GameObject go_tl, go_tr, go_bl, go_br;

    GameObject go_frame_root;
    GameObject go_frame_position;
    UISprite sp_frame;
    UISprite sp_frame_mask;

    GameObject go_upper_item_root;
    Vector3 upper_item_default_pos;
    Vector3 upper_item_under_pos;

    GameObject go_upper_treasure_root;
    float upper_treasure_default_pos_y;

    GameObject go_menu_button_root;
    Vector3 menu_button_default_pos, menu_button_hide_pos;
    /// <summary>
    /// Stops ShowMenuButton from restarting a tween when it is asked for the state it is already
    /// in.
    /// </summary>
    bool is_menu_button_hide = false;

    /// <summary>
    /// Static so it can be read without an instance; BattleStart sets it, while Awake, Init,
    /// OnDestroy and a non-final BattleFinish clear it.
    /// </summary>
    static bool is_battle;
    public static bool IsBattle { get { return is_battle; } }

    void Awake()
    {
        instance = this;
        is_battle = false;
    }

    void OnDestroy()
    {
        // Stopping by name only affects coroutines started with the string overload, which is how
        // StartAnimation starts setGutsGauge.
        StopCoroutine("setGutsGauge");
        guts_gage = null;
        guts_gage_mesh = null;
        is_battle = false;
        instance = null;
    }

    // １戦目(テキストのみ)の時用の初期化
    public IEnumerator Init1st(string quest_id)
    {
        if(null != battle_field_manager)
        {
            yield return StartCoroutine(battle_field_manager.Init1st(quest_id));
        }

        yield break;
    }

    public void Init(string quest_id)
    {
        is_battle = false;
        // Multiplies each axis of the root scale by the inverse UI scale, so a unit scale with an
        // inverse of 0.5 becomes 0.5; a second call to Init would scale the root again.
        Vector3 t_v3 = transform.localScale;
        t_v3.x *= main.ui2d_scale_inverse.x;
        t_v3.y *= main.ui2d_scale_inverse.y;
        t_v3.z *= main.ui2d_scale_inverse.z;
        transform.localScale = t_v3;

        // Normalized screen height; 960 is the threshold for the two layouts below.
        float h = AspectLayout.NormalizedHeight;
        float ca = AspectLayout.CompareAspect;

        Debug.Log("   ++++++ Battle3DManager ++++++  ca=" + ca);

        // guts_gage and go_upper_item_root are used below without null checks, so these paths must
        // resolve.
        go_HUD_root = Util.Find(Seq_Adventure.TowerPanelRoot, "HUD/Panel_Near/BattleHUDs", true);
        go_frame_root = Util.Find(go_HUD_root, "Frame", true);
        go_frame_position = Util.Find(go_frame_root, "pos", true);
        go_guts_meter_root = Util.Find(go_HUD_root, "GUTSGauge", true);
        guts_gage = Util.Find(go_guts_meter_root, "guts", true);
        guts_gage_mesh = guts_gage.GetComponent<MeshRenderer>();

        go_upper_item_root = Util.Find(Seq_Adventure.TowerPanelRoot, "HUD/Panel_Near/UpperHUDs/ItemsCount", true);
        upper_item_default_pos = go_upper_item_root.transform.localPosition;
        go_upper_treasure_root = Util.Find(Seq_Adventure.TowerPanelRoot, "HUD/Panel_Near/UpperHUDs/TreasureCount", true);
        upper_treasure_default_pos_y = go_upper_treasure_root.transform.localPosition.y;
        go_menu_button_root = Util.Find(Seq_Adventure.TowerPanelRoot, "HUD/Panel_Far/UnderHUDs/ButtonMenu", true);
        // The same default position is copied into both vectors (Vector3 is a struct), then only
        // the hidden copy is shifted right.
        menu_button_hide_pos = menu_button_default_pos = go_menu_button_root.transform.localPosition;
        menu_button_hide_pos.x += menu_button_hide_distance;

        is_menu_button_hide = false;

        camera_HUD = main.Instance.main_camera;
        // Viewport (0,1) is top-left and (1,0) is bottom-right; z set to nearClipPlane puts the
        // points on the near plane.
        HUD_camera_tl_wpos = camera_HUD.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, camera_HUD.nearClipPlane));
        HUD_camera_tr_wpos = camera_HUD.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, camera_HUD.nearClipPlane));
        HUD_camera_bl_wpos = camera_HUD.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, camera_HUD.nearClipPlane));
        HUD_camera_br_wpos = camera_HUD.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, camera_HUD.nearClipPlane));

        GameObject target;

        // アイテムボタンの移動先位置取得
        target = Util.Find(Seq_Adventure.TowerPanelRoot, "HUD/Panel_Far/UnderHUDs/ItemsCount", true);
        // Converts the lower ItemsCount's world position into the space of the upper item's parent
        // so it can serve as a localPosition. The y is then rebuilt as default y - (h - 640) - 10,
        // so h = 1136 gives default y - 506.
        upper_item_under_pos = go_upper_item_root.transform.parent.InverseTransformPoint(target.transform.position);
        upper_item_under_pos = new Vector3(
            upper_item_under_pos.x,
            upper_item_default_pos.y - (AspectLayout.NormalizedHeight - 640) - 10.0f,
            0.0f);

        if(null != go_HUD_root && null != go_frame_root && null != go_frame_position)
        {
            target = Util.Find(go_frame_position, "Sp_Frame", true);
            if(null != target)
            {
                sp_frame = target.GetComponent<UISprite>();
            }

            target = Util.Find(go_frame_position, "Sp_Mask", true);
            if(null != target)
            {
                sp_frame_mask = target.GetComponent<UISprite>();
            }

            // Short screens: the HUD root y is 640 + 66 - h/2, so h = 960 gives 226. The frame is
            // scaled so its 312-unit height fills h - 706, which is about 0.81 at h = 960.
            if(960 >= h)
            {
                int menu_height_dis = -10;
                go_HUD_root.transform.localPosition = new Vector3(
                        go_HUD_root.transform.localPosition.x,
                        640 + (76 + menu_height_dis) - h / 2.0f,
                        go_HUD_root.transform.localPosition.z);

                if(null != sp_frame)
                {
                    float sp_frame_height = 312.0f;
                    float scale = (h-(640 + (76 + menu_height_dis)))/sp_frame_height;
                    go_frame_root.transform.localScale = new Vector3(scale, scale, 1.0f);
                }
            }
            else
            {
                // Taller screens use a 96 offset without frame scaling, so h = 1136 gives 736 -
                // 568 = 168.
                int menu_height_dis = 20;
                go_HUD_root.transform.localPosition = new Vector3(
                        go_HUD_root.transform.localPosition.x,
                        640 + (76 + menu_height_dis) - h / 2.0f,
                        go_HUD_root.transform.localPosition.z);
            }

            if(null != go_guts_meter_root)
            {
                if(960 >= h)
                {
                    // Places the guts meter 55 units above the HUD top-left corner in its parent's
                    // space, with x aligned to the TR marker; on short screens the 55 is scaled by
                    // 960 / NormalizedHeight.
                    Vector3 t_lp = go_guts_meter_root.transform.parent.InverseTransformPoint(HUD_camera_tl_wpos);
                    GameObject t_o = Util.Find(go_frame_position, "TR", true);
                    Vector3 t_tr_lp = t_o.transform.localPosition;
                    float scale = 960 / AspectLayout.NormalizedHeight;
                    guts_default_pos_y = t_lp.y + 55.0f * scale;
                    go_guts_meter_root.transform.localPosition = 
                        new Vector3(t_tr_lp.x, guts_default_pos_y, go_guts_meter_root.transform.localPosition.z);
                }
                else
                {
                    Vector3 t_lp = go_guts_meter_root.transform.parent.InverseTransformPoint(HUD_camera_tl_wpos);
                    GameObject t_o = Util.Find(go_frame_position, "TR", true);
                    Vector3 t_tr_lp = t_o.transform.localPosition;
                    guts_default_pos_y = t_lp.y + 55.0f;
                    go_guts_meter_root.transform.localPosition = 
                        new Vector3(t_tr_lp.x, guts_default_pos_y, go_guts_meter_root.transform.localPosition.z);
                }
            }
        }

        if(null != go_camera_prefab)
        {
            // NGUITools.AddChild instantiates the prefab as a child of this object, which is
            // hidden again at the end of Init.
            GameObject go = NGUITools.AddChild(this.gameObject, go_camera_prefab);
            if(null != go)
            {
                camera_anim = go.GetComponentInChildren<Animator>();
                GameObject o = Util.Find(go, "Camera_Battle", true);
                if(null != o)
                {
                    camera_battle3D = o.GetComponent<Camera>();
                }

                if(null != camera_battle3D && null != camera_HUD && null != go_frame_position)
                {
                    // The clip planes use the same inverse UI scale as the root, so the visible
                    // depth range matches the rescaled models.
                    camera_battle3D.nearClipPlane *= main.ui2d_scale_inverse.x;
                    camera_battle3D.farClipPlane *= main.ui2d_scale_inverse.x;
                    camera_battle3D.transparencySortMode = TransparencySortMode.Orthographic;

                    // The frame corner markers; StartAnimation turns TL and BR into the 3D
                    // camera's viewport rect.
                    go_tl = Util.Find(go_frame_position, "TL", true);
                    go_tr = Util.Find(go_frame_position, "TR", true);
                    go_bl = Util.Find(go_frame_position, "BL", true);
                    go_br = Util.Find(go_frame_position, "BR", true);

                    // ３Ｄカメラの非アクティブ化（背後に隠す）
                    camera_battle3D.enabled = false;
                }
            }
            else
            {
                Debug.LogWarning("Battle3DManager.Init() : camera prefab is not exist!");
            }
        }

        if(null != battle_field_manager)
        {
            battle_field_manager.Init(quest_id);
        }

        // The hero and monster managers sit on the same object. Only the hero is initialized here,
        // while the monster is set up per battle in StartAnimation.
        target = Util.Find(gameObject, "Models/Chara", true);
        if(null != target)
        {
            battle_hero_manager = target.GetComponent<BattleHeroManager>();
            battle_hero_manager.Init(quest_id);
            battle_monster_manager = target.GetComponent<BattleMonsterManager>();
        }

        go_effect_root = Util.Find(gameObject, "Models/Effect", true);

        // The HUD and the whole 3D view stay hidden until BattleStart.
        if(null != go_HUD_root)
        {
            go_HUD_root.SetActive(false);
        }

        // 背後に隠す
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Showing snaps the button back at once (duration 0); hiding slides it out over 0.2 s.
    /// </summary>
    public void ShowMenuButton(bool _show)
    {
        if(_show)
        {
            // 表示
            if( is_menu_button_hide )
            {
                TweenPosition.Begin(go_menu_button_root, 0.0f, menu_button_default_pos);
                is_menu_button_hide = false;
            }
        }
        else
        {
            // 非表示
            if( !is_menu_button_hide )
            {
                TweenPosition.Begin(go_menu_button_root, 0.2f, menu_button_hide_pos);
                is_menu_button_hide = true;
            }
        }
    }

    // バトルモード用の初期化(モンスターID)では無くて、モンスター毎のINDEX
    public IEnumerator BattleStart(int _monster_id, bool _is_resume)
    {
        // _monster_id is a per-monster index passed on to StartAnimation.
        is_battle = true;

        if(null != go_HUD_root)
        {
            go_HUD_root.SetActive(true);
        }

        // The object must be active before StartCoroutine is called on this component, because
        // Unity cannot start coroutines on an inactive object.
        gameObject.SetActive(true);
        yield return StartCoroutine(StartAnimation(_monster_id, _is_resume));

        yield return null;
    }

    /// <summary>
    /// Plays monster death, then the hero's win, shows the message, fades the BGM over 1 s, waits
    /// 1.5 s, then finishes with _is_boss.
    /// </summary>
    public IEnumerator BattleWin(bool _is_boss)
    {
        if(null != battle_monster_manager)
        {
            yield return StartCoroutine(battle_monster_manager.Death());
        }

        if(null != battle_hero_manager)
        {
            yield return StartCoroutine(battle_hero_manager.Win());
        }

        if (null != Seq_Adventure.Instance.message_window) 
        {
            Seq_Adventure.Instance.message_window.PutMessage (string.Format("敵を倒した！"));
        }

        SoundUtil.FadeoutBGM(1.0f);

		yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(BattleFinish(_is_boss));

        yield return null;
    }

    /// <summary>
    /// Always finishes with true, so is_battle stays set and the menu button is disabled after a
    /// defeat.
    /// </summary>
    public IEnumerator BattleLose()
    {
        if(null != battle_hero_manager)
        {
            yield return StartCoroutine(battle_hero_manager.Death());
        }

        if (null != Seq_Adventure.Instance.message_window) 
        {
            Seq_Adventure.Instance.message_window.PutMessage (string.Format("アレックスは敗れた・・・"));
        }

        SoundUtil.FadeoutBGM(1.0f);

		yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(BattleFinish(true));

        yield return null;
    }

    /// <summary>
    /// Every tween here has duration 0, so the frame, mask, guts meter and treasure counter jump
    /// straight back to their collapsed layout. camera_battle3D, sp_frame and sp_frame_mask are
    /// used without null checks.
    /// </summary>
    public IEnumerator BattleFinish(bool _is_all_finish)
    {
        if(null != battle_hero_manager)
        {
            battle_hero_manager.Wait();
        }

        camera_battle3D.enabled = false;

        // ３Ｄビュー退避移動開始
        TweenPosition.Begin(go_frame_position, 0.0f, new Vector3(0.0f, -40.0f, 0.0f));

        TweenWidth.Begin(sp_frame, 0.0f, 584);
        TweenHeight.Begin(sp_frame, 0.0f, 32);

        // ゲージ枠の大きさを元へ戻す
        TweenWidth.Begin(sp_frame_mask, 0.0f, 388);
        TweenHeight.Begin(sp_frame_mask, 0.0f, 32);

        // ゲージエフェクトを退避移動
        TweenPosition.Begin(go_guts_meter_root, 0.0f, 
            new Vector3(go_guts_meter_root.transform.localPosition.x, 
                guts_default_pos_y, 
                go_guts_meter_root.transform.localPosition.z));

        // アイテムボタンを元に戻す
        TweenPosition.Begin(go_upper_treasure_root, 0.0f, 
            new Vector3(
                go_upper_treasure_root.transform.localPosition.x,
                upper_treasure_default_pos_y,
                go_upper_treasure_root.transform.localPosition.z));

        // A final finish disables the menu button and leaves is_battle true; otherwise is_battle
        // is cleared below.
        if(_is_all_finish)
        {
            Seq_Adventure.Instance.IsMenuButtonEnable = false;
        }
        // Resets the mask to full so the next StartAnimation can fade it from 1 to 0.
        sp_frame_mask.fillAmount = 1.0f;

        if(null != go_HUD_root)
        {
            go_HUD_root.SetActive(false);
        }

        // ３Ｄカメラの非アクティブ化（背後に隠す）
        gameObject.SetActive(false);

        StopCoroutine("setGutsGauge");

        if( ! _is_all_finish ) {
            is_battle = false;
        }

        yield return null;
    }

    /// <summary>
    /// Loads the monster's data through Init1st before any layout change, because the gauge and
    /// messages below read battle_monster_manager.monster_data.
    /// </summary>
    public IEnumerator StartAnimation(int _monster_id, bool _is_resume)
    {
        if (null != battle_monster_manager) {
            yield return StartCoroutine (battle_monster_manager.Init1st (_monster_id));
        }

        bool is_finish_tween = false;

        // ３Ｄビュー移動開始
        UITweener tw = TweenPosition.Begin(go_frame_position, 0.2f, new Vector3(0.0f, 0.0f, 0.0f));

        // アイテムボタンを通常位置から退避させる
        tw = TweenPosition.Begin(go_upper_treasure_root, 0.2f,
            new Vector3(go_upper_treasure_root.transform.localPosition.x,
                go_upper_treasure_root.transform.localPosition.y + 60.0f,
                go_upper_treasure_root.transform.localPosition.z));
        tw.delay = 0.2f;

        // The gauge target starts at the encountered monster's hp, and one immediate draw shows it
        // before the frame opens.
        guts_gage_target = TowerData.getHeroState().encount_monster.hp;
        setGutsGaugeMain();

        // ゲージ枠移動
        float guts_y = go_tr.transform.localPosition.y;
        if(AspectLayout.CompareAspect < 1.0f)
        {
            if(960 != AspectLayout.NormalizedHeight)
            {
                guts_y = guts_default_pos_y - 110;
            }
            else
            {
                guts_y -= 144;
            }
        }

        tw = TweenPosition.Begin(go_guts_meter_root, 0.3f, 
            new Vector3(go_guts_meter_root.transform.localPosition.x, 
                        guts_y, 
                        go_guts_meter_root.transform.localPosition.z));
        tw.delay = 0.2f;

        // Over 0.3 s the mask grows to 530x312 and the frame to 721x312.
        tw = TweenWidth.Begin(sp_frame_mask, 0.3f, 530);
        tw = TweenHeight.Begin(sp_frame_mask, 0.3f, 312);
        
        tw = TweenWidth.Begin(sp_frame, 0.3f, 721);
        tw = TweenHeight.Begin(sp_frame, 0.3f, 312);
        tw.SetOnFinished(
                new EventDelegate.Callback(() => {
                    is_finish_tween = true;
                }));

        // Polled once per frame until the frame-height tween's finish callback sets the flag.
        while(!is_finish_tween)
        {
            yield return null;
        }

        // 予備でモンスターがいたら削除する
        EnemyData.Row enemy_data = EnemyData.getEnemyFromIndex(_monster_id);
        // Removes the monster object left in the tower view, except for monster 4811 in quest
        // "A2208", where it is kept.
        if("A2208" != Seq_Adventure.current_quest_id
        || 4811 != enemy_data.monster_id)
        {
            Tower3DManager.Instance.tower_monster_manager.DeleteMonsterObject();
        }

        if(null != camera_HUD && null != go_tl && null != go_br)
        {
            // Builds the viewport rect from the corner markers: x = TL.x, y = BR.y (viewport y
            // starts at the bottom), with the width and height as differences. TL (0.1,0.8) and BR
            // (0.9,0.3) give (0.1,0.3,0.8,0.5).
            Vector3 tl_pos = camera_HUD.WorldToViewportPoint(go_tl.transform.position);
            Vector3 br_pos = camera_HUD.WorldToViewportPoint(go_br.transform.position);
            camera_battle3D.rect = new Rect(
                    tl_pos.x,
                    br_pos.y,
                    br_pos.x - tl_pos.x,
                    tl_pos.y - br_pos.y);
        }

        // ３Ｄカメラのアクティブ化
        camera_battle3D.enabled = true;

        if(null != battle_monster_manager)
        {
            // モンスター出現演出用の初期化
            battle_monster_manager.Init(_monster_id);
            battle_monster_manager.StartBattle();
            // Row 1 of monster_anim_id is the battle-start state; GetCameraAngle = 2 selects
            // monster_anim_id[1,1] = 21.
            monster_size = battle_monster_manager.GetCameraAngle();
            if(null != camera_anim)
            {
                camera_anim.SetInteger("cameraBattle", monster_anim_id[1, monster_size-1]);
            }
        }
        if(null != battle_hero_manager)
        {
            battle_hero_manager.StartBattle();
        }

        // Started by name so that the StopCoroutine("setGutsGauge") calls can stop it.
        StartCoroutine("setGutsGauge");

        // ゲージ枠を消す
        float time = 0.0f;
        float time_total = 0.5f;

        // Fades the mask fill from 1 to 0 over 0.5 s, so at 0.25 s it is 0.5. The loop exits just
        // before reaching 0, so the line after it sets exactly 0.
        while(time_total > time)
        {
            sp_frame_mask.fillAmount = 1.0f - (time / time_total);
            time += Time.deltaTime;
            yield return null;
        }
        sp_frame_mask.fillAmount = 0;

        // エンカウント時の効果音
        int monsterindex = TowerData.getHeroState().encount_monster.index;
        if (monsterindex == 10) {
            EnemyData.Row enemy = EnemyData.getEnemyFromIndex(TowerData.getHeroState().encount_monster.monster);
            if (enemy.monster_id == 5002) {     //ボス戦だった場合
                SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se095, false);
            }
            else {
                SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se093, false);
            }
        }
        else {
            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se072, false);
        }

        // バトル開始メッセージ
        EnemyData.Row monster_data = battle_monster_manager.monster_data;
        if (null != Seq_Adventure.Instance.message_window)
        {
            // A resumed battle skips the encounter messages; the data read just above is only used
            // when they are shown.
            if (_is_resume)
            {
                yield break;
            }else
            {
                Seq_Adventure.Instance.message_window.Open();

                // Each wait runs on main.Instance and ends on a touch or after the given time,
                // before the next message appears.
                yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(0.5f));
                Seq_Adventure.Instance.message_window.PutMessage(string.Format("アレックスは敵に遭遇した"));

                yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(0.5f));
                Seq_Adventure.Instance.message_window.PutMessage(string.Format("「うわっ！"));

                yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(0.2f));
                Seq_Adventure.Instance.message_window.PutMessage(string.Format("{0}だ」", monster_data.monster_name));
                yield return main.Instance.StartCoroutine(IEnums.WaitTouchOrTime(2.0f));
            }
        }
    }


    /// <summary>
    /// Side 0 is the hero attacking and side 1 the monster; any other side only waits one frame.
    /// The sound and message need the message window, but the animation plays either way.
    /// </summary>
    public IEnumerator Attack(int side, int dmg, bool _is_critical)
    {
        if(0 == side)
        {
            // 攻撃
            if (null != Seq_Adventure.Instance.message_window)
            {
                SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se046, false);
                Seq_Adventure.Instance.message_window.PutMessage(string.Format("アレックスは攻撃した！"));
            }

            if(null != battle_hero_manager)
            {
                yield return StartCoroutine(battle_hero_manager.Attack(dmg, _is_critical));
            }
        }
        else if(1 == side)
        {
            // 被弾
            if (null != Seq_Adventure.Instance.message_window)
            {
                SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se047, false);
                Seq_Adventure.Instance.message_window.PutMessage(string.Format("敵が攻撃をしてきた"));
            }
            if(null != battle_monster_manager)
            {
                yield return StartCoroutine(battle_monster_manager.Attack(dmg, _is_critical));
            }
        }

        yield return null;
    }

    /// <summary>
    /// Row 2 is the damage camera state, and row 0 (below) the idle one; both use monster_size from
    /// the last StartAnimation.
    /// </summary>
    public void StartDamageCameraAnim() {
        if(null != camera_anim)
        {
            camera_anim.SetInteger("cameraBattle", monster_anim_id [2, monster_size-1]);
        }
    }

    public void StartIdleCameraAnim() {
        if(null != camera_anim)
        {
            camera_anim.SetInteger("cameraBattle", monster_anim_id [0, monster_size-1]);
        }
    }

    /// <summary>
    /// Redraws the gauge every frame and never ends by itself; it stops through StopCoroutine by
    /// name or when the object is deactivated.
    /// </summary>
    private IEnumerator setGutsGauge()
    {
        while(true)
        {
            setGutsGaugeMain();
            yield return null;
        }
    }

    private void setGutsGaugeMain()
    {
        if(null != guts_gage && null != guts_gage_mesh)
        {
            EnemyData.Row enemy_data = battle_monster_manager.monster_data;
            if(null != enemy_data)
            {
                const float speed = 0.2f;
                // u advances 0.2 per second and wraps with % 1, so the texture scrolls through
                // once every 5 s.
                float del = speed * Time.deltaTime;

                guts_gage_u += del;
                guts_gage_u = guts_gage_u % 1.0f;

                // The vertical offset is 0.5 - ratio/2: a full gauge (ratio 1) gives 0, an empty
                // one 0.5, and a ratio of 0.6 gives 0.2.
                float vv = (float)guts_gage_target / (float)enemy_data.hp_guts;
                vv *= 0.5f;
                vv -= 0.5f;
                vv *= -1.0f;
                
                Vector2 v = new Vector2(guts_gage_u, vv);
                guts_gage_mesh.material.SetTextureOffset("_MainTex", v);

                // Red (0xd1) below 25%, yellow from 25%, green from 50%; for example 30 of 100 is
                // 0.3, which shows yellow.
                int col_r = 0xd1, col_g = 0, col_b = 0;
                if(0.5f <= (float)guts_gage_target / (float)enemy_data.hp_guts)
                {
                    col_r = 0;
                    col_g = 0xff;
                    col_b = 0;
                }
                else if(0.25f <= (float)guts_gage_target / (float)enemy_data.hp_guts)
                {
                    col_r = 0xff;
                    col_g = 0xde;
                    col_b = 0x00;
                }
                guts_gage_mesh.material.color = new Color((float)col_r/255.0f, (float)col_g/255.0f, (float)col_b/255.0f);
            }
        }
    }

    public void SetGutsGage(int _guts)
    {
        // Negative values are clamped to 0; there is no upper clamp.
        guts_gage_target = (0 > _guts) ? 0 : _guts;
    }

    /// <summary>
    /// Moves the gauge from _now_guts toward _now_guts + _add_guts over 31 frames. With hp_guts =
    /// 100, now = 80 and add = -30, frame 15 gives t = 0.65 and a target of 65.
    /// </summary>
    public IEnumerator animGutsGauge(int _now_guts, int _add_guts)
    {
        EnemyData.Row enemy_data = battle_monster_manager.monster_data;
        if(null != enemy_data)
        {
            // ディフォルト
            float v0 = (float)(_now_guts) / (float)(enemy_data.hp_guts);

            // 減らしすぎ
            if((_now_guts + _add_guts) < 0)
            {
                // Clamps the change so the result is not below zero: now 20 and add -50 becomes
                // add -20, ending at 0.
                _add_guts -= (_now_guts + _add_guts);
            }

            // 減算後
            float v1 = ((float)(_now_guts) + (float)(_add_guts)) / (float)(enemy_data.hp_guts);

            for(int i = 0; i <= 30; i++)
            {
                float t = (v0 * (30.0f - i) + v1 * i) / 30.0f;
                guts_gage_target = (int)((float)(enemy_data.hp_guts) * t);
                // && binds tighter than ||, so this reads as (rising and reached the end) or
                // (falling and reached the end); either case snaps to the exact end value.
                if((v1 >= v0) && ((int)(guts_gage_target) >= (_now_guts + _add_guts)) ||
                   (v1 < v0) && ((int)(guts_gage_target) <= (_now_guts + _add_guts)))
                {
                    guts_gage_target = _now_guts + _add_guts;
                }

                yield return 0;
            }
            // Sets the exact end value, because the truncating int cast in the loop can stop short
            // of it.
            guts_gage_target = _now_guts + _add_guts;
        }

        yield return 0;
    }

    public void OpenBoostMenu(int _enemy_type, bool with_weak_effect)
    {
        // Forwards to Seq_Adventure; WaitDecideBoost then waits for the choice.
        Seq_Adventure.Instance.OpenBoostMenu(_enemy_type, with_weak_effect);
    }

    public IEnumerator WaitDecideBoost()
    {
        // Polls every frame and only returns once BoostMenuWindowManager.IsDecide becomes true.
        while( ! BoostMenuWindowManager.IsDecide)
        {
            yield return null;
        }
    }

}
