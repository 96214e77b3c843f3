/*
 * Animates item icons in NGUI space, flying from where something happened (a HUD counter or a
 * picked-up object) to a destination such as a dungeon door or a tower HUD counter. Each public
 * coroutine adds the icon prefab as a child of this object and converts a source position from its
 * own camera into this object's local space, by way of screen space and the main camera. It then
 * sets the sprite and hands off to moveTo. moveTo builds a two-point iTween path, and iTween's
 * oncomplete calls onComplete to destroy the icon. Pausing freezes every child iTween by disabling
 * it, and resuming re-enables them.
 */
using UnityEngine;
using System.Collections;

public class GetItemIconManager : PauseableObject {
    // ==============
    // serialize field

    // アイテム取得用アイコン
    public GameObject prefab_get_item_icon = null;


    // ==============
    // private field

    // ダンジョンHUD内の鍵アイコンの位置を取得するためのカメラ
    private Camera camera_dungeon_HUD = null;


    // ==============
    // public method

    // --------------
    // singleton

    private static GetItemIconManager instance = null;

    /// <summary>
    /// Awake sets this, so it returns null until an instance has woken, and a later Awake replaces
    /// it.
    /// </summary>
    public static GetItemIconManager Instance {
        get {
            return instance;
        }
    }

    // --------------

    // ==============
    // MonoBehaviour method

    void Awake() {
        instance = this;

        // ダンジョンHUD内の鍵アイコンの位置を取得するカメラ
        GameObject dungeon_HUD_obj = Util.Find("RootMain", "CameraDialog");
        // UseKey, UseHammer and UseBigHeart need this HUD camera to project HUD counter icons, and
        // those coroutines exit at once while it is null.
        camera_dungeon_HUD = dungeon_HUD_obj.GetComponent<Camera>();
    }

    // ==============
    // PauseableObject method

    protected override void OnPause() {
        base.OnPause();

        // Disabling the iTween components stops the flying icons mid-path, and OnResume re-enables
        // the same set, so icons continue from where they froze.
        iTween[] animes = gameObject.GetComponentsInChildren<iTween>();
        foreach (iTween anime in animes) {
            anime.enabled = false;
        }
    }

    protected override void OnResume() {
        base.OnResume();

        iTween[] animes = gameObject.GetComponentsInChildren<iTween>();
        foreach (iTween anime in animes) {
            anime.enabled = true;
        }
    }

    // ==============
    // public method

    // 鍵を使った時
    public IEnumerator UseKey(DungeonRoomFloorPanelController _dfpc, int _key_kind) {
        // Without the prefab or the HUD camera nothing is created, and the caller's coroutine ends
        // immediately.
        if (null == prefab_get_item_icon || null == camera_dungeon_HUD) {
            yield break;
        }

        yield return null;

        // プレハブを追加
        GameObject go = NGUITools.AddChild(gameObject, prefab_get_item_icon);        
        if(null == go) {
            yield break;
        }
        // The icon stays hidden while frames pass, so it is not drawn at the prefab's default
        // position before it is placed.
        go.SetActive(false);

        yield return null;

        yield return null;

        // ダンジョンシーンのカメラ取得
        Camera dungeon_camera = (null == Seq_Adventure.DungeonCamera) ? null : Seq_Adventure.DungeonCamera.GetComponent<Camera>();
        if(null == dungeon_camera) {
            yield break;
        }

        // 鍵アイコンの位置を取得する

        Vector3 pos = camera_dungeon_HUD.WorldToScreenPoint(DungeonHUD.dungeonHUD.GetKeyCountIcon(_key_kind).transform.position);
        // The key icon position goes from HUD world space to screen pixels through the HUD camera,
        // then to main-camera world space. The depth kept in the screen point's z lets
        // ScreenToWorldPoint return to a matching plane.
        pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

        go.SetActive(true);
        // The position is put in this manager's local space because the icon is its child and its
        // localPosition is set directly. z is flattened to 0 to keep the icon on the UI plane.
        pos = transform.InverseTransformPoint(pos);
        pos.z = 0f;

        go.transform.localPosition = pos;

        // アイコンの設定
        UISprite sp = go.GetComponentInChildren<UISprite>();
        if (null != sp) {
            // Key kinds count up from 1, so kind 1 asks for icon id 700, kind 2 for 701, and so
            // on.
            sp.spriteName = ItemData.GetIconSpriteName(700 + (_key_kind - 1));
        }

        yield return null;

        // 扉の位置を算出
        Vector3 target_pos = dungeon_camera.WorldToScreenPoint(_dfpc.transform.position);
        // The door's floor panel is projected from the dungeon scene camera into the same local
        // space as the start point, so both ends of the path share coordinates.
        target_pos = transform.InverseTransformPoint(main.Instance.main_camera.ScreenToWorldPoint(target_pos));
        target_pos.z = 0f;

        // A time rate of 0.5 halves moveTo's 0.7 s flight to 0.35 s, and the caller's coroutine
        // resumes only after the move finishes.
        yield return StartCoroutine(moveTo(go, target_pos, true, 0.5f));
    }

    // --------------

    // ハンマー使用を使った時
    public IEnumerator UseHammer(DungeonRoomFloorPanelController _dfpc) {
        if (null == prefab_get_item_icon || null == camera_dungeon_HUD) {
            yield break;
        }

        yield return null;

        // プレハブを追加
        GameObject go = NGUITools.AddChild(gameObject, prefab_get_item_icon);
        if(null == go) {
            yield break;
        }
        go.SetActive(false);

        yield return null;

        // ダンジョンシーンのカメラ取得
        Camera dungeon_camera = (null == Seq_Adventure.DungeonCamera) ? null : Seq_Adventure.DungeonCamera.GetComponent<Camera>();
        if (null == dungeon_camera) {
            yield break;
        }

        // ハンマーアイコンの位置を取得する

        Vector3 pos = camera_dungeon_HUD.WorldToScreenPoint(DungeonHUD.dungeonHUD.GetHammerCountIcon().transform.position);
        pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

        go.SetActive(true);
        // This is the same HUD-to-local conversion as in UseKey, but the local position is
        // assigned without flattening z.
        go.transform.localPosition = transform.InverseTransformPoint(pos);

        // アイコンの設定
        UISprite sp = go.GetComponentInChildren<UISprite>();
        if (null != sp) {
            sp.spriteName = ItemData.GetIconSpriteName(600);
        }

        yield return null;

        // 扉の位置を取得する
        Vector3 target_pos = dungeon_camera.WorldToScreenPoint(_dfpc.transform.position);
        target_pos = transform.InverseTransformPoint(main.Instance.main_camera.ScreenToWorldPoint(target_pos));
        target_pos.z = 0f;

        yield return StartCoroutine(moveTo(go, target_pos, true, 0.5f));
    }

    // --------------

    // 大ハート使用を使った時
    public IEnumerator UseBigHeart() {
        if (null == prefab_get_item_icon || null == camera_dungeon_HUD) {
            yield break;
        }

        yield return null;

        // プレハブを追加
        GameObject go = NGUITools.AddChild(gameObject, prefab_get_item_icon);
        if (null == go) {
            yield break;
        }
        go.SetActive(false);

        yield return null;

        // ハートのカメラ取得
        Camera guts_gauge_camera = TowerHUD.towerHUD.cam_hud_far;
        if (null == guts_gauge_camera) {
            yield break;
        }

        // 大ハートアイコンの位置を取得する

        Vector3 pos = camera_dungeon_HUD.WorldToScreenPoint(DungeonHUD.dungeonHUD.GetHeartCountIcon().transform.position);
        // The start is the heart counter in the dungeon HUD, converted through the dungeon HUD
        // camera like the key and hammer icons.
        pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

        go.SetActive(true);
        go.transform.localPosition = transform.InverseTransformPoint(pos);

        // アイコンの設定
        UISprite sp = go.GetComponentInChildren<UISprite>();
        if (null != sp) {
            sp.spriteName = ItemData.GetIconSpriteName(501);
        }

        yield return null;

        // 移動先の位置を取得する
        Vector3 target_pos = guts_gauge_camera.WorldToScreenPoint(TowerHUD.towerHUD.hero_guts_gage.transform.position);

        target_pos = transform.InverseTransformPoint(main.Instance.main_camera.ScreenToWorldPoint(target_pos));
        target_pos.z = 0f;

        // A rate of 1.5 stretches the flight to 0.7 × 1.5 = 1.05 s.
        yield return StartCoroutine(moveTo(go, target_pos, true, 1.5f));
    }

    // --------------

    // 武器アイテムを手に入れた時
    public IEnumerator GetItem(int _item_id, Camera _org_obj_use_cam, Vector3 _org_obj_world_pos, ItemData.ITEM_KIND _item_kind, bool _is_combo, int _not_add_count) {
        // Id 800 returns before any icon is created.
        if(_item_id == 800) {
            // お金はスルー
            yield break;
        }

        if (null == prefab_get_item_icon) {
            yield break;
        }
        
        yield return null;
        
        // プレハブを追加
        GameObject go = NGUITools.AddChild(gameObject, prefab_get_item_icon);        
        if(null == go) {
            yield break;
        }
        go.SetActive(false);

        yield return null;

        yield return null;
        
        if(null == _org_obj_use_cam) {
            yield break;
        }

       
        // The source object is projected with the camera that renders it, so world positions from
        // any scene end up in this manager's local space.
        Vector3 pos = _org_obj_use_cam.WorldToScreenPoint(_org_obj_world_pos);
        pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

        go.SetActive(true);
        go.transform.localPosition = transform.InverseTransformPoint(pos);

        // アイコンの設定
        UISprite sp = go.GetComponentInChildren<UISprite>();
        if (null != sp) {
            sp.spriteName = ItemData.GetIconSpriteName(_item_id);
            // Only the sprite child is enlarged. The icon root, whose transform moveTo uses for
            // its path, keeps its scale.
            sp.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
        }

        yield return null;

        // 移動先の位置を取得する
        GameObject go_target = null;
        Color partcile_color = Color.red;
        // Each of the four weapon kinds picks its tower HUD counter and a sparkle colour, for
        // example bow gives (0, 86/255, 255/255) ≈ (0, 0.34, 1). Any other kind leaves the target
        // null and takes the float-away branch.
        switch (_item_kind) {
            case ItemData.ITEM_KIND.SWORD:
                go_target = TowerHUD.towerHUD.GetSwordCountIcon();
                partcile_color = new Color(1, 0 ,0);
                break;
            case ItemData.ITEM_KIND.BOW:
                go_target = TowerHUD.towerHUD.GetBowCountIcon();
                partcile_color = new Color(0f/255f, 86f/255f, 255f/255f);
                break;
            case ItemData.ITEM_KIND.SHIELD:
                go_target = TowerHUD.towerHUD.GetShieldCountIcon();
                partcile_color = new Color(255f/255f, 236f/255f, 0/255f);
                break;
            case ItemData.ITEM_KIND.MAGIC_BOOK:
                go_target = TowerHUD.towerHUD.GetMagicBookCountIcon();
                partcile_color = new Color(219f/255f, 86f/255f, 255f/255f);
                break;
        }

        if (null != go_target) {
            Vector3 target_pos = main.Instance.main_camera.WorldToScreenPoint(go_target.transform.position);
            target_pos = transform.InverseTransformPoint(main.Instance.main_camera.ScreenToWorldPoint(target_pos));
            target_pos.z = 0f;
            // きらきらエフェクト
            EffectManager.effect_data eff = EffectManager.Instance.PlayEffect(0, go, 1f, new Vector3(0f, 0, 0f), new Vector3(0f, 0f, 0f), "Default");
            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se008);
            // This looks up the named particle child inside the spawned effect and tints it with
            // the colour chosen above. When the child or its ParticleSystem is absent, the
            // starting colour of red stays unused.
            GameObject go_eff = Util.Find(eff.obj, "partcile_Sparkles2", true);
            if(null != go_eff) {
                ParticleSystem ps = go_eff.GetComponent<ParticleSystem>();
                if(null != ps) {
                    ps.startColor = partcile_color;
                }
            }
            // After the icon arrives, a second effect plays at the counter itself and the HUD is
            // told to show its power-up.
            yield return StartCoroutine(moveTo(go, target_pos));
            // 武器取得エフェクト
            EffectManager.Instance.PlayEffect(3, go_target.transform.position, "Default");
            TowerHUD.towerHUD.setPowerUp();
        } else {
            // With no counter to fly to, the icon drifts 64 units up in local space over 0.5 s and
            // is then destroyed here, since this tween sets no oncomplete.
            iTween.MoveTo(go, iTween.Hash(
                "y",  go.transform.localPosition.y + 64,
                "islocal", true,
                "time", 0.5f, "easetype", iTween.EaseType.linear,
                "looptype", iTween.LoopType.none));
            yield return new WaitForSeconds(0.5f);
            // If the game is paused when the wait ends, one more frame passes before the icon is
            // destroyed.
            if(IsPause) {
                yield return null;
            }
            GameObject.Destroy(go);
        }
    }
    
    // --------------

    // 宝箱のスプライト名を取得する
    public string GetTreasureBoxSpriteName(ItemData.Row item, bool isOpen) {
        string[] treasurebox_sprite_name = {
            "Tower_HUD_treasureBoxBronzOutline",
            "Tower_HUD_treasureBoxShilverOutline",
            "Tower_HUD_treasureBoxGoldOutline",
        };

        int treasure_rarity = ItemData.ItemRareToTreasureRare(item.rarity);
        // ItemRareToTreasureRare must return 1 to 3 to index the three names. For example, a
        // result of 2 with isOpen true gives "Tower_HUD_treasureBoxShilverOutlineOpen". Other
        // results throw IndexOutOfRangeException.
        return treasurebox_sprite_name[treasure_rarity - 1] + (isOpen ? "Open" : string.Empty);
    }

    // 宝箱の取得した時
    public IEnumerator GetTreasure(int _rarity, Camera _org_obj_use_cam, Vector3 _org_obj_world_pos, Vector3 _offset_pos_2d) {
        string[] treasurebox_sprite_name = {
            "Tower_HUD_treasureBoxBronzOutline",
            "Tower_HUD_treasureBoxShilverOutline",
            "Tower_HUD_treasureBoxGoldOutline",
        };

        int treasure_rarity = ItemData.ItemRareToTreasureRare(_rarity);
        // With no prefab the whole animation is skipped and the coroutine ends at once.
        if (null != prefab_get_item_icon) {

            yield return null;

            // プレハブを追加
            GameObject go = NGUITools.AddChild(gameObject, prefab_get_item_icon);
            if (null == go) {
                yield break;
            }
            go.SetActive(false);

            yield return null;

            if (null == _org_obj_use_cam) {
                yield break;
            }

            Vector3 pos = _org_obj_use_cam.WorldToScreenPoint(_org_obj_world_pos);
            pos = main.Instance.main_camera.ScreenToWorldPoint(pos);

            go.SetActive(true);
            // The 2D offset is added after conversion, so it is measured in this manager's local
            // units, and z is flattened afterwards.
            pos = transform.InverseTransformPoint(pos) + _offset_pos_2d;
            pos.z = 0f;

            go.transform.localPosition = pos;

            UISprite sp = go.GetComponentInChildren<UISprite>();
            if (null != sp) {
                sp.spriteName = treasurebox_sprite_name[treasure_rarity - 1];
                // The box is shown at 1.8 scale and held in place for 0.8 s before its destination
                // is looked up.
                sp.cachedTransform.localScale = new Vector3(1.8f, 1.8f, 1f);
            }

            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se068);

            yield return new WaitForSeconds(0.8f);

            // 移動先の位置を取得する
            GameObject go_target = null;
            // The treasure rarity selects one of three tower HUD counters. Any other value leaves
            // no target, and the box is destroyed without moving.
            switch(treasure_rarity) {
                case 1:
                    go_target = TowerHUD.towerHUD.GetTreasureRare1Icon();
                    break;
                case 2:
                    go_target = TowerHUD.towerHUD.GetTreasureRare2Icon();
                    break;
                case 3:
                    go_target = TowerHUD.towerHUD.GetTreasureRare3Icon();
                    break;
            }

            if (null != go_target) {
                Vector3 target_pos = main.Instance.main_camera.WorldToScreenPoint(go_target.transform.position);
                target_pos = transform.InverseTransformPoint(main.Instance.main_camera.ScreenToWorldPoint(target_pos));
                target_pos.z = 0f;

            // A further 1 s pause comes before the sound and the flight, so the box sits on screen
            // for 1.8 s in total.
            yield return new WaitForSeconds(1.0f);

            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se006);

            // Passing false selects moveTo's dip-then-fly path, which lasts 0.4 s.
            yield return StartCoroutine(moveTo(go, target_pos, false));

            } else {
                GameObject.Destroy(go);
            }
        }
    }

    // ==============
    // private method

    // 移動する
    // _target_pos : 遷移座標
    private IEnumerator moveTo(GameObject _go, Vector3 _target_pos, bool _use_way_point = true, float _time_rate = 1f) {
        // アイコンを浮かせる
        yield return null;
        // 上に投げる
        Vector3[] movepath;
        // Both branches build a path of two world-space points: a waypoint near the icon, then the
        // destination.
        if(_use_way_point) {
            // 上に飛ばす
            float rand_rot = UnityEngine.Random.Range(0f, 60f);
            // Range(0, 60) minus 30 gives an angle from −30° to 30°. For example, 45 becomes 15,
            // which tilts the 100-unit upward offset by 15° about z so icons fan out instead of
            // stacking.
            rand_rot -= 30f;
            Vector3 vec = new Vector3(0f, 100f, 0f);
            vec = Quaternion.Euler(0, 0, rand_rot) * vec;

            movepath = new Vector3[2];
            Vector3 wp1 = vec;
            // This is the offset from the icon's local position to the target, in the parent's
            // space. Both waypoints go through the icon's own TransformPoint, which lands wp2 on
            // the target in world space when the icon itself is unrotated and unscaled.
            Vector3 wp2 = new Vector3(_target_pos.x - _go.transform.localPosition.x, _target_pos.y - _go.transform.localPosition.y, _target_pos.z - _go.transform.localPosition.z);

            movepath[0] = _go.transform.TransformPoint(wp1);
            movepath[1] = _go.transform.TransformPoint(wp2);
            // When the path ends, iTween calls onComplete on this object with the icon as
            // argument, which destroys the icon.
            iTween.MoveTo(_go, iTween.Hash(
                "path", movepath,
                "time", 0.7f * _time_rate, "easetype", iTween.EaseType.easeOutQuad,
                "looptype", iTween.LoopType.none,
                "oncomplete", "onComplete",
                "oncompletetarget", gameObject,
                "oncompleteparams", _go
                ));
            // The wait matches the tween time, so callers that yield on moveTo resume at about the
            // moment the icon arrives.
            yield return new WaitForSeconds(0.7f * _time_rate);
            if (IsPause) {
                yield return null;
            }
        } else {
            // 少し下に下げてから行く
            Vector3 vec = new Vector3(0f, -20f, 0f);

            // This is the same two-point path, but the first waypoint is 20 units below the icon,
            // giving a short dip before the icon flies to the target.
            movepath = new Vector3[2];
            Vector3 wp1 = vec;
            Vector3 wp2 = new Vector3(_target_pos.x - _go.transform.localPosition.x, _target_pos.y - _go.transform.localPosition.y, _target_pos.z - _go.transform.localPosition.z);

            movepath[0] = _go.transform.TransformPoint(wp1);
            movepath[1] = _go.transform.TransformPoint(wp2);
            iTween.MoveTo(_go, iTween.Hash(
                "path", movepath,
                "time", 0.4f * _time_rate, "easetype", iTween.EaseType.easeOutCubic,
                "looptype", iTween.LoopType.none,
                "oncomplete", "onComplete",
                "oncompletetarget", gameObject,
                "oncompleteparams", _go
                ));
            // The wait is 0.4 s × rate, and GetTreasure passes the default rate of 1.
            yield return new WaitForSeconds(0.4f * _time_rate);
            if (IsPause) {
                yield return null;
            }
        }
    }

    // 移動が終了した時
    private void onComplete(GameObject _go) {
        // iTween calls this through oncomplete, and it is what destroys every icon moved by
        // moveTo.
        GameObject.Destroy(_go);
    }
}
