/*
 * Runs the equipment screen: it poses a character model, places four equipment icons around it,
 * shows the equipped series name and bonus, and lets the player spin the model by dragging. Start
 * builds the model and icons and calls SetEquipButton for each slot. SetEquipButton also wires
 * each icon's tap to a detail popup whose buttons switch to the item box, enhance or evolve
 * sequences. Tutorial state from TutorialManager is read throughout to grey out buttons or
 * withhold tap actions. The auto-equip button asks MakeAutoEquipItemList for the strongest set,
 * trimmed with GetEquipableWeight when its total weight exceeds the hero's limit, and shows a
 * before/after comparison that is applied only on confirmation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// After Start, Update turns mouse drags into model rotation each frame; all other work happens in
/// Start and in button callbacks.
/// </summary>
public class Seq_EquipChange : SeqBase {
	/// <summary>
	/// RotateCharacterA resets the spin speed to this value when a press begins.
	/// </summary>
	private const float rotSpeed_Def = 0.0f;
	private const float rotSpeed_Add = 1.0f;
	
	// モデル
	private ModelManager model;
	
	// 各アイコン
	public Transform gears;
	// アイテムの数値
	public UILabel seriesName;
	public UILabel seriesBonus;
	public UIButton buttonSeries;
	/// <summary>
	/// Start recolours these titles and the arrow so they match whether the series button is
	/// enabled.
	/// </summary>
	public UILabel seriesNameTitle,seriesBonusTitle;
	public UISprite seriesArrow;

	// オートボタン
	public UIButton buttonAutoEquip;
	public UILabel labelAutoEquip;

	public UIButton buttonClose;
	public UILabel labelClose;

	
	// ドラッグ回転
	private float rotSpeed;
	/// <summary>
	/// Vertical scale of main's first child, read once in Start; ArrowUpdate divides by it to turn
	/// a world distance into a sprite scale.
	/// </summary>
	private float rootScale;
	
	// アイコンコントローラ
	private EquipIcon icon_weapon;
	private EquipIcon icon_armor;
	private EquipIcon icon_shield;
	private EquipIcon icon_helmet;
	
    /// <summary>
    /// 開始.
    /// </summary>
    protected override void Start() {
        // The base start runs before any screen setup.
        base.Start();
		// The enhance tutorial is completed here only after Seq_EquipEnhance has moved its phase
		// counter to 2 or beyond; the message's callback does nothing.
		if( TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE && Seq_EquipEnhance.enhance_tutorial_phase >= 2 ){
			TutorialManager.Instance.CompleteEnhanceTutorial();
			TutorialManager.Instance.StartTutorialMessage(TutorialManager.SCENE.EQUIP, 26, (TutorialManager.SCENE scn)=>{
			});
		}
		main.Instance.ShowTopStatus( true, "装備選択" );
		// Must be set before ArrowUpdate is used, since that method divides by it.
		rootScale = main.Instance.transform.GetChild( 0 ).transform.localScale.y;
		main.Instance.ShowBottomMenu();
		
		// モデル更新
		model = ModelManager.Generate("H002", transform, true, false);
		model.scale = new Vector3(150.0f, 150.0f, 150.0f);
		model.pos = new Vector3(0.0f, -310.0f, 300.0f);
		model.rot = Quaternion.AngleAxis(220.0f, Vector3.up);
		model.slope = Quaternion.AngleAxis( 5.0f, Vector3.left );
		model.equipCtrl.Init(true, false);
		
		// アイコンコンテナ作成
		icon_weapon = EquipIcon.Generate( gears, new Vector3( -224, -80, 0 ), 118, false );
		icon_armor    = EquipIcon.Generate( gears, new Vector3(  224, 105, 0 ), 118 , false);
		icon_shield      = EquipIcon.Generate( gears, new Vector3(  224, -80, 0 ), 118, false );
		icon_helmet    = EquipIcon.Generate( gears, new Vector3( -224,  105, 0 ), 118, false );

		// 装備中の武具を表示
		SetEquipButton( icon_weapon, ItemData.ITEM_KIND.EQ_WEAPON );
		SetEquipButton( icon_armor,     ItemData.ITEM_KIND.EQ_ARMOR );
		SetEquipButton( icon_shield,       ItemData.ITEM_KIND.EQ_SHIELD );
		SetEquipButton( icon_helmet,     ItemData.ITEM_KIND.EQ_HELM );
		
		// The equipped series may be null, and both labels then show the same fixed placeholder
		// text.
		ItemData.SeriesData samuraiSeries = ItemManager.EquippingSeries;
		if( samuraiSeries != null ) {
			seriesName.text = samuraiSeries.name;
			seriesBonus.text = samuraiSeries.comment;
		} else {
			seriesName.text = "なし";
			seriesBonus.text = "なし";
		}
		
		//装備、強化のチュートリアル中はボタン非活性化
		if(
			TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP
			||
			TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE
		){
			// In the equip and enhance tutorials the auto-equip, close and series buttons are
			// disabled, their labels are greyed and the arrow gets a darker green. The else branch
			// restores the enabled look. Each null check skips only a reference left unassigned.
			if( null != buttonAutoEquip ) buttonAutoEquip.isEnabled = false;
			if( null != labelAutoEquip ) labelAutoEquip.color = new Color( 0.5568628f, 0.5568628f, 0.5568628f, 1.0f );

			if( null != buttonClose ) buttonClose.isEnabled = false;
			if( null != labelClose ) labelClose.color = new Color( 0.5568628f, 0.5568628f, 0.5568628f, 1.0f );

			if( null != buttonSeries ) buttonSeries.isEnabled = false;
			if( null != seriesNameTitle ) seriesNameTitle.color = new Color( 0.5568628f, 0.5568628f, 0.5568628f, 1.0f );
			if( null != seriesBonusTitle ) seriesBonusTitle.color = new Color( 0.5568628f, 0.5568628f, 0.5568628f, 1.0f );
			if( null != seriesArrow ) seriesArrow.color = new Color( 0.019607844f, 0.19607843f, 0.0f, 1.0f );
		}
		else{
			if( null != buttonAutoEquip ) buttonAutoEquip.isEnabled = true;
			if( null != labelAutoEquip ) labelAutoEquip.color = Color.white;

			if( null != buttonClose ) buttonClose.isEnabled = true;
			if( null != labelClose ) labelClose.color = Color.white;
			
			if( null != buttonSeries ) buttonSeries.isEnabled = true;
			if( null != seriesNameTitle ) seriesNameTitle.color = Color.white;
			if( null != seriesBonusTitle ) seriesBonusTitle.color = Color.white;
			if( null != seriesArrow ) seriesArrow.color = new Color( 0.043137256f, 0.4117647f, 0.0f, 1.0f );
		}
    }
    
    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update() {
        base.Update();
        
        // While any popup is open the model ignores drags, so touches on the popup do not also
        // spin it.
        if( SequenceManager.Instance.CurPopup != null ) {
            return;
        }
        
        // キャラクター回転
		RotateCharacterB();
		
		// 武具装着演出チェック
		if(model.IsPlayingFirstCycleAnimNow){
			return;
		}
    }
    
    // ドラッグしてモデル回転
    private Vector3 prevTouch;
    /// <summary>
    /// Spins only after release. While held, each frame adds the squared horizontal movement
    /// divided by 1000 to the speed, subtracting it for rightward drags, capped at ±180; a
    /// 100-pixel frame changes the speed by 10. After release the speed moves 1 toward zero each
    /// frame and is applied about the up axis.
    /// </summary>
    private void RotateCharacterA() {
        if( Input.GetMouseButtonDown(0) ) {
            rotSpeed = rotSpeed_Def;
            prevTouch = Input.mousePosition;
        }
        
        if( Input.GetMouseButton(0) ) {
            Vector3 curTouch = Input.mousePosition;
            float upSpeed = Mathf.Pow(curTouch.x - prevTouch.x, 2.0f) / 1000;
            
            if( curTouch.x - prevTouch.x > 0 ) {
                rotSpeed -= upSpeed;
            } else {
                rotSpeed += upSpeed;
            }
            
            if( 180 < rotSpeed ) {
                rotSpeed = 180.0f;
            }
            if( rotSpeed < -180 ) {
                rotSpeed = -180.0f;
            }
            
            prevTouch = curTouch;
        } else {
            if( rotSpeed > 0.0f ) {
                rotSpeed -= 1.0f;
                if( rotSpeed < 0.0f ) {
                    rotSpeed = 0.0f;
                }
            }
            
            if( rotSpeed < 0.0f ) {
                rotSpeed += 1.0f;
                if( rotSpeed > 0.0f ) {
                    rotSpeed = 0.0f;
                }
            }
            
            model.rot *= Quaternion.AngleAxis(rotSpeed, Vector3.up);
        }
    }
    
    // ドラッグしてモデル回転
    // 速さでドラッグ速度減衰するバージョン
    private void RotateCharacterB() {
        // The press frame also counts as held, so setting prevTouch here gives a zero delta on the
        // first frame.
        if( Input.GetMouseButtonDown(0) ) {
            prevTouch = Input.mousePosition;
        }
        
        if( Input.GetMouseButton(0) ) {
            //ドラッグ開始記録
            Vector3 curTouch = Input.mousePosition;
			// One degree per pixel, prev minus current: dragging 12 pixels left gives +12 and
			// turns the model that much at once. The value stays in rotSpeed as release inertia.
			rotSpeed = (prevTouch.x - curTouch.x) / 1.0f;
			model.rot *= Quaternion.AngleAxis(rotSpeed, Vector3.up);
            prevTouch = curTouch;
        } else {
            // After release the leftover speed is clamped to ±180 and drops by 1 before each
            // application. A 12-degree last frame yields turns of 11, 10, … 1, adding 66 degrees
            // before the model stops.
            if( 180 < rotSpeed ) {
                rotSpeed = 180.0f;
            }
            if( rotSpeed < -180 ) {
                rotSpeed = -180.0f;
            }
            if( rotSpeed > 0.0f ) {
                rotSpeed -= 1.0f;
                if( rotSpeed < 0.0f ) {
                    rotSpeed = 0.0f;
                }
            }
            
            if( rotSpeed < 0.0f ) {
                rotSpeed += 1.0f;
                if( rotSpeed > 0.0f ) {
                    rotSpeed = 0.0f;
                }
            }
            
            model.rot *= Quaternion.AngleAxis(rotSpeed, Vector3.up);
        }
    }
    
    // ////////////////////////////////////////////////////////////////////

    // 装備ボタンの設定
    private void SetEquipButton( EquipIcon icon, ItemData.ITEM_KIND type ) {
        // アイテムデータを取得する
        ItemManager.ItemRow equipData = ItemManager.getEquippingItem(type);
        // A slot with nothing equipped gets a new item with id (int)type*100 and quantity 1. That
        // item is equipped at once so later stat and label reads have a row, and the error log
        // records the substitution.
        if ( equipData == null ){
        	equipData = ItemManager.addItem((int)type * 100,1);//通常だけど仕方なく
        	
			ItemManager.setEquippingItem( equipData );
        	
        	Debug.LogError("装備アイテムが紛失しているので強制的に装備変更しました。");
        	//--パラメータがおかしいのをそのままにしないため、ここで強制的に装備を変更する。
        }
        
		// The icon's label is then replaced with the level text and centred.
		icon.ShowManagedItem(equipData, false, -1 );
		icon.label.pivot = UIWidget.Pivot.Center;//数値表記を中央に
		icon.label.text = "Lv." + equipData.nowLevel();
        
		//今装備中装備のボタンは色々手持ちが決まってしまっているためチュートリアル中であっても触れる
        if( 
			( TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP
				||
			TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE
			)
			&&
			type != ItemData.ITEM_KIND.EQ_WEAPON
		){
			// During the equip and enhance tutorials only the weapon icon keeps a tap action; the
			// other three are initialised without callbacks.
			icon.Init(null,null,true);
		}
		else{
			// The tap opens a detail popup for the captured equipData with four buttons. Each
			// disableText callback returns null in normal play. It returns a label in the listed
			// tutorial states, or when the item cannot proceed because it is at max level or has
			// no evolution target.
			icon.Init( () => {
				EquipDetail detail = Pop_ItemDetail.PopupFromSeqBase().Init_NowStatus(new ItemManager.ItemRow[]{equipData});
				// 装備変更する
				detail.AddButton( EquipDetail.ButtonType.FOUR_2_1, "装備変更する", (EquipIcon _) => {
					// Switches to the item box for this slot, then closes the popup.
					EquipChangeButton( type );
					detail.Close();
				}, disableText : (EquipIcon _) =>{
					return (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE) ? "装備変更する" : null;
				} );
				
				// 強化する
				detail.AddButton( EquipDetail.ButtonType.FOUR_2_2, "強化する", ( EquipIcon a ) => {
					// ChangeSequence must run first: the cast that follows reads CurSeq, which has
					// to be the enhance sequence by then so that Init receives the return target
					// and the item.
					SequenceManager.Instance.CurSeq.ChangeSequence( "EquipEnhance" );
					
					SeqBase seq = SequenceManager.Instance.CurSeq as Seq_EquipEnhance;
					(seq as Seq_EquipEnhance).Init( Seq_EquipEnhance.BACK_SEQ.EQUIP_CHANGE, a.nowStatus );
					
					detail.Close();
				}, disableText : ( EquipIcon a ) =>{
					return (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP) ? "強化する" : ( (  a.nowStatus.IsMaxLevel() ) ? "強化済み" : null );
				} );
				
				// 進化させる
				detail.AddButton( EquipDetail.ButtonType.FOUR_2_3, "進化させる", ( EquipIcon a ) => {
					// Same order as enhance: switch first, then cast CurSeq and pass it the return
					// target and the item.
					SequenceManager.Instance.CurSeq.ChangeSequence( "EquipEvolution" );
					
					SeqBase seq = SequenceManager.Instance.CurSeq as Seq_EquipEvolution;
					(seq as Seq_EquipEvolution).Init( Seq_EquipEvolution.BACK_SEQ.EQUIP_CHANGE, a.nowStatus );
					
					detail.Close();
				}, disableText : ( EquipIcon a ) =>{
					// Returns a label in both tutorials; otherwise it does so only when
					// EvolNextItem gives null.
					return 
					(
						TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP
						||
						TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE
					) ? 
						"進化させる" : ( (a.nowStatus.EvolNextItem() == null) ? "進化先不在" : null );
				} );
				
				// やめる
				detail.AddButton( EquipDetail.ButtonType.FOUR_2_4, "やめとく", null, disableText : ( EquipIcon _ ) =>{
					// The cancel button has no action of its own; in either tutorial its
					// disableText returns its label.
					return 
					( 
						TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP
						||
						TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_ENHANCE
					) ? "やめとく" : null;
				} );
			});
		}
    }
    
    // 装備変更ボタンの設定
    private void EquipChangeButton( ItemData.ITEM_KIND type ) {
        // アイテム一覧シーケンス
        ChangeSequence( "EquipBox" );
        
        // ChangeSequence must already have made the item box current before its Seq_EquipBox
        // component is fetched and configured.
        Seq_EquipBox script = SequenceManager.Instance.CurSeq.GetComponent<Seq_EquipBox>();
        script.InitSceneTitle( "装備選択" );
        // The flags go in the order weapon, shield, armor, helm, so exactly one is true for each
        // of the four slot kinds this screen passes.
        script.InitTabs(
			type == ItemData.ITEM_KIND.EQ_WEAPON,
			type == ItemData.ITEM_KIND.EQ_SHIELD,
			type == ItemData.ITEM_KIND.EQ_ARMOR,
			type == ItemData.ITEM_KIND.EQ_HELM,
			ItemData.ITEM_KIND.NONE
		);
        // Tapping an item in the box opens a detail popup. Confirming equips that item, saves,
        // sends the box back through its BackButton and closes the popup.
        script.InitIconButton( ( Seq_EquipBox.IconData item ) => {
            EquipDetail detail = Pop_ItemDetail.PopupFromSeqBase().Init_NowStatus(new ItemManager.ItemRow[]{item.data});
            // このアイテムを装備する
            detail.AddButton( EquipDetail.ButtonType.YES, "このアイテムを装備する", ( EquipIcon icon ) => {
                // The save runs right after the equip so the stored status matches the new
                // equipment.
                ItemManager.setEquippingItem( icon.nowStatus );
                SaveDataManager.saveStatus();
                script.BackButton();
                detail.Close();
				// In the equip tutorial, confirming also completes that tutorial and chains two
				// tutorial messages, the second started from the first one's callback.
				if( TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP ){
					TutorialManager.Instance.CompleteEquipTutorial();
					main.Instance.ShowBottomMenu();
					TutorialManager.Instance.StartTutorialMessage(TutorialManager.SCENE.EQUIP, 4, (TutorialManager.SCENE scn)=>{
						TutorialManager.Instance.StartTutorialMessage(TutorialManager.SCENE.EQUIP, 27, (TutorialManager.SCENE _scn)=>{
						});
					});
				}
            }, null, SoundUtil.SE.se033 );
			
			// やめとく
            detail.AddButton( EquipDetail.ButtonType.NO, "やめとく",null,
				disableText : (EquipIcon icon) =>{
					// Cancel returns a label only in the equip tutorial.
					return ( TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP ) ? "やめとく" : null;
				} 
			);
        } );
        
        // Items over cost are greyed in every state. In the equip tutorial, any item whose rarity
        // is not 4 is greyed as well. The list is handed to the box after the icon callback is
        // set.
        List<ItemManager.ItemRow> grayItemList = new List<ItemManager.ItemRow>();
        foreach ( ItemManager.ItemRow row in ItemManager.getItemList( type ) ){
        	if ( row.IsCostOver() ){
        		grayItemList.Add( row );
        	}
        	//装備チュートリアル中なら☆３以下は触らせない
        	else if ( 
        		TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_EQUIP
        		&& 
        		row.getItemData().rarity != 4 
        	) {
        		grayItemList.Add( row );
        	}
		}
        
        script.InitGrayItemList( grayItemList );
    }

    /// <summary>
    /// Points and stretches a sprite from its own position toward target in the screen plane. The
    /// angle is atan2 of the gap plus 90 degrees: a target straight right gives 90, one straight
    /// above gives 180. The y scale is the gap length over rootScale*64, times 0.95; with rootScale
    /// 0.01 and a gap of 0.64 the scale is 0.95.
    /// </summary>
    private void ArrowUpdate( UISprite arrow, Transform target ) {
        Vector2 gapPos = (Vector2)target.position - (Vector2)arrow.cachedTransform.position;
        arrow.cachedTransform.rotation = Quaternion.AngleAxis( 90 + Mathf.Atan2( gapPos.y, gapPos.x ) * Mathf.Rad2Deg, Vector3.forward );
        arrow.cachedTransform.localScale = new Vector3( 1, gapPos.magnitude / (rootScale * 64) * 0.95f, 1 );

        // A target farther in z than the model's equipment controller pushes the arrow to local z
        // 500; otherwise it goes back to 0.
        if( target.position.z > model.equipCtrl.transform.position.z ) {
            Vector3 temp = arrow.transform.localPosition;
            temp.z = 500;
            arrow.transform.localPosition = temp;
        } else {
            Vector3 temp = arrow.transform.localPosition;
            temp.z = 0;
            arrow.transform.localPosition = temp;
        }
    }

    /// <summary>
    /// 武将ボタンを押した
    /// </summary>
    public void OnClickSeriesButton() {
        ChangeSequence( "EquipSeriesList" );
    }

    /// <summary>
    /// The candidate set is computed once, when the button is pressed. The confirm closure captures
    /// that array, so the items applied are the ones the comparison showed. Index order is weapon,
    /// helmet, shield, armor throughout.
    /// </summary>
    public void OnClickAutoEquipButton() {
        AutoEquipItem[] needAutoItems = MakeAutoEquipItemList();
        Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Ex);
        
        // Confirming equips all four and saves. It then redraws everything Start drew (icons, the
        // model's worn gear and the series labels), since any of them may change.
        window.AddButton( Pop_SystemMessage.ButtonType.Yes2, "装備する", () => {
            ItemManager.setEquippingItem( needAutoItems[0].row ); // 剣
            ItemManager.setEquippingItem( needAutoItems[1].row ); // 兜
            ItemManager.setEquippingItem( needAutoItems[2].row ); // 盾
            ItemManager.setEquippingItem( needAutoItems[3].row ); // 具足
            SaveDataManager.saveStatus();
            
            // 装備中の武具を表示
            SetEquipButton( icon_weapon, ItemData.ITEM_KIND.EQ_WEAPON );
			SetEquipButton( icon_armor, ItemData.ITEM_KIND.EQ_ARMOR );
			SetEquipButton( icon_shield, ItemData.ITEM_KIND.EQ_SHIELD );
			SetEquipButton( icon_helmet, ItemData.ITEM_KIND.EQ_HELM );
            
			model.equipCtrl.Init(true, false);

            ItemData.SeriesData samuraiSeries = ItemManager.EquippingSeries;
            if( samuraiSeries != null ) {
                seriesName.text = samuraiSeries.name;
                seriesBonus.text = samuraiSeries.comment;
            } else {
                seriesName.text = "なし";
                seriesBonus.text = "なし";
            }

            window.Close();
        }, SoundUtil.SE.se033);

        // Back only closes the window, with nothing applied.
        window.AddButton( Pop_SystemMessage.ButtonType.No2, "戻る",  window.Close );

        // Currently equipped rows, read for the "before" names.
        ItemManager.ItemRow equip_sword = ItemManager.EquipWeapon;
        ItemManager.ItemRow equip_shield = ItemManager.EquipShield;
        ItemManager.ItemRow equip_helmet = ItemManager.EquipHelm;
        ItemManager.ItemRow equip_armor = ItemManager.EquipArmor;

        // Candidate rows in slot order. The list overloads of HeroData give the "after" values,
        // while the no-argument calls give the current ones.
        List<ItemManager.ItemRow> test = new List<ItemManager.ItemRow>();
        test.Add( needAutoItems[0].row ); // 剣
        test.Add( needAutoItems[1].row ); // 兜
        test.Add( needAutoItems[2].row ); // 盾
        test.Add( needAutoItems[3].row ); // 具足

        int a_atk = HeroData.getAtk();
        int b_atk = HeroData.getAtk( test );
        int a_def = HeroData.getDef();
        int b_def = HeroData.getDef( test );
        int a_weight = HeroData.getNowWeight();
        int b_weight = HeroData.getNowWeight( test );

        // Name pairs are passed as weapon, shield, helmet, armor, so the candidate indices read 0,
        // 2, 1, 3. Each "after" number gets a colour tag: [000000] when equal, [0000FF] when the
        // current value is higher, [FF0000] when the candidate is higher. Attack 120 now and 150
        // after gives [FF0000]150, and weight follows the same rule.
        window.AutoEquipParam( "装備ＢＯＸから自動で最強装備を選択します",
                               ItemData.GetItemName( equip_sword.item_id ), ItemData.GetItemName( needAutoItems[0].row.item_id ),
                               ItemData.GetItemName( equip_shield.item_id ), ItemData.GetItemName( needAutoItems[2].row.item_id ),
                               ItemData.GetItemName( equip_helmet.item_id ), ItemData.GetItemName( needAutoItems[1].row.item_id ),
                               ItemData.GetItemName( equip_armor.item_id ), ItemData.GetItemName( needAutoItems[3].row.item_id ),
                               a_atk.ToString( "d" ), ( ( a_atk == b_atk ) ? "[000000]" : ( a_atk > b_atk ) ? "[0000FF]" : "[FF0000]" ) + b_atk.ToString( "d" ),
                               a_def.ToString( "d" ), ( ( a_def == b_def ) ? "[000000]" : ( a_def > b_def ) ? "[0000FF]" : "[FF0000]" ) + b_def.ToString( "d" ),
                               a_weight.ToString( "d" ), ( ( a_weight == b_weight ) ? "[000000]" : ( a_weight > b_weight ) ? "[0000FF]" : "[FF0000]" ) + b_weight.ToString( "d" ) );
    }

    /// <summary>
    /// Picks one row per slot. The first choice is the top of each list ordered by SortDA on attack
    /// (weapon) or defence (others), then on weight. If the total weight exceeds
    /// HeroData.userData.weight, up to three passes swap slots, starting with the helmet. Each of
    /// the four lists needs at least one item, since element 0 is read without a check.
    /// </summary>
    private AutoEquipItem[] MakeAutoEquipItemList() {
        AutoEquipItem[] needAutoItems = new AutoEquipItem[4];
        ItemManager.ItemRow[] sword_box = ItemManager.getItemList( ItemData.ITEM_KIND.EQ_WEAPON ).ToArray();
        ItemManager.ItemRow[] helmet_box = ItemManager.getItemList( ItemData.ITEM_KIND.EQ_HELM ).ToArray();
        ItemManager.ItemRow[] shield_box = ItemManager.getItemList( ItemData.ITEM_KIND.EQ_SHIELD ).ToArray();
        ItemManager.ItemRow[] armor_box = ItemManager.getItemList( ItemData.ITEM_KIND.EQ_ARMOR ).ToArray();

        // Second copies of each list, ordered by SortA on weight. Their element 0 is the fallback
        // when no row fits the budget in the first two passes.
        ItemManager.ItemRow[] enableSword = new ItemManager.ItemRow[sword_box.Length];
        ItemManager.ItemRow[] enableHelmet = new ItemManager.ItemRow[helmet_box.Length];
        ItemManager.ItemRow[] enableShield = new ItemManager.ItemRow[shield_box.Length];
        ItemManager.ItemRow[] enableArmor = new ItemManager.ItemRow[armor_box.Length];

        sword_box.CopyTo( enableSword, 0 );
        enableSword.SortA( ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );
        helmet_box.CopyTo( enableHelmet, 0 );
        enableHelmet.SortA( ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );
        shield_box.CopyTo( enableShield, 0 );
        enableShield.SortA( ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );
        armor_box.CopyTo( enableArmor, 0 );
        enableArmor.SortA( ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );

        sword_box.SortDA( ( ItemManager.ItemRow _item ) => { return _item.nowAtk(); }, ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );
        armor_box.SortDA( ( ItemManager.ItemRow _item ) => { return _item.nowDef(); }, ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );
        shield_box.SortDA( ( ItemManager.ItemRow _item ) => { return _item.nowDef(); }, ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );
        helmet_box.SortDA( ( ItemManager.ItemRow _item ) => { return _item.nowDef(); }, ( ItemManager.ItemRow _item ) => { return _item.nowWeight(); } );

        // Flag 1 marks a slot with only one owned item. Such slots are never replaced, and
        // GetEquipableWeight takes their weight off the budget; all other slots start at 0.
        needAutoItems[0] = new AutoEquipItem( sword_box[0], ( sword_box.Length == 1 ) ? 1 : 0 );
        needAutoItems[1] = new AutoEquipItem( helmet_box[0], ( helmet_box.Length == 1 ) ? 1 : 0 );
        needAutoItems[2] = new AutoEquipItem( shield_box[0], ( shield_box.Length == 1 ) ? 1 : 0 );
        needAutoItems[3] = new AutoEquipItem( armor_box[0], ( armor_box.Length == 1 ) ? 1 : 0 );

        // Pass 1: helmet, shield, armor and weapon in turn get a proportional share from
        // GetEquipableWeight and take the first row in strength order that fits it. Later slots
        // are handled only while the total is still over. With a limit of 100 and picks weighing
        // 30, 20, 30 and 40 (total 120), the helmet's share is 15, so the strongest helmet
        // weighing 15 or less replaces it.
        if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
            Debug.Log( "Weight orver!! weight = " + ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ).ToString() );
            if( needAutoItems[1].flag == 0 ) {
                int enableWeight = GetEquipableWeight( ItemData.ITEM_KIND.EQ_HELM, needAutoItems );
                if( 0 <= enableWeight ) {
                    ItemManager.ItemRow finedEquip = null;
                    foreach( ItemManager.ItemRow item in helmet_box ) {
                        if( enableWeight >= item.nowWeight() ) {
                            finedEquip = item;
                            break;
                        }
                    }

                    // When nothing in strength order fits, the weight-ordered fallback is used
                    // even if it also exceeds the share.
                    if( finedEquip == null ) {
                        finedEquip = enableHelmet[0];
                    }

                    if( finedEquip != null ) {
                        needAutoItems[1] = new AutoEquipItem( finedEquip, 0 );
                    }
                }
            }

            if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                if( needAutoItems[2].flag == 0 ) {
                    int enableWeight = GetEquipableWeight( ItemData.ITEM_KIND.EQ_SHIELD, needAutoItems );
                    if( 0 <= enableWeight ) {
                        ItemManager.ItemRow finedEquip = null;
                        foreach( ItemManager.ItemRow item in shield_box ) {
                            if( enableWeight >= item.nowWeight() ) {
                                finedEquip = item;
                                break;
                            }
                        }

                        if( finedEquip == null ) {
                            finedEquip = enableShield[0];
                        }

                        if( finedEquip != null ) {
                            needAutoItems[2] = new AutoEquipItem( finedEquip, 0 );
                        }
                    }
                }
            }

            if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                if( needAutoItems[3].flag == 0 ) {
                    int enableWeight = GetEquipableWeight( ItemData.ITEM_KIND.EQ_ARMOR, needAutoItems );
                    if( 0 <= enableWeight ) {
                        ItemManager.ItemRow finedEquip = null;
                        foreach( ItemManager.ItemRow item in armor_box ) {
                            if( enableWeight >= item.nowWeight() ) {
                                finedEquip = item;
                                break;
                            }
                        }

                        if( finedEquip == null ) {
                            finedEquip = enableArmor[0];
                        }

                        if( finedEquip != null ) {
                            needAutoItems[3] = new AutoEquipItem( finedEquip, 0 );
                        }
                    }
                }
            }

            if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                if( needAutoItems[0].flag == 0 ) {
                    int enableWeight = GetEquipableWeight( ItemData.ITEM_KIND.EQ_WEAPON, needAutoItems );
                    if( 0 <= enableWeight ) {
                        ItemManager.ItemRow finedEquip = null;
                        foreach( ItemManager.ItemRow item in sword_box ) {
                            if( enableWeight >= item.nowWeight() ) {
                                finedEquip = item;
                                break;
                            }
                        }

                        if( finedEquip == null ) {
                            finedEquip = enableSword[0];
                        }

                        if( finedEquip != null ) {
                            needAutoItems[0] = new AutoEquipItem( finedEquip, 0 );
                        }
                    }
                }
            }

            // Pass 2 is reached only if the set is still over the limit. It takes the same four
            // slots in the same order, but each budget is the limit minus the other three current
            // weights, so a slot can use weight that earlier swaps freed.
            if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                Debug.Log( "Weight orver!! weight = " + ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ).ToString() );
                if( needAutoItems[1].flag == 0 ) {
                    // With a limit of 100 and weapon 30, shield 25 and armor 40, the helmet's
                    // budget is 5.
                    int enableWeight = HeroData.userData.weight - ( needAutoItems[0].weight + needAutoItems[2].weight + needAutoItems[3].weight );
                    ItemManager.ItemRow finedEquip = null;
                    foreach( ItemManager.ItemRow item in helmet_box ) {
                        if( enableWeight >= item.nowWeight() ) {
                            finedEquip = item;
                            break;
                        }
                    }

                    if( finedEquip == null ) {
                        finedEquip = enableHelmet[0];
                    }

                    if( finedEquip != null ) {
                        needAutoItems[1] = new AutoEquipItem( finedEquip, 0 );
                    }
                }

                if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                    Debug.Log( "Weight orver!! weight = " + ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ).ToString() );
                    if( needAutoItems[2].flag == 0 ) {
                        int enableWeight = HeroData.userData.weight - ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[3].weight );
                        ItemManager.ItemRow finedEquip = null;
                        foreach( ItemManager.ItemRow item in shield_box ) {
                            if( enableWeight >= item.nowWeight() ) {
                                finedEquip = item;
                                break;
                            }
                        }

                        if( finedEquip == null ) {
                            finedEquip = enableShield[0];
                        }

                        if( finedEquip != null ) {
                            needAutoItems[2] = new AutoEquipItem( finedEquip, 0 );
                        }
                    }

                    if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                        Debug.Log( "Weight orver!! weight = " + ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ).ToString() );
                        if( needAutoItems[3].flag == 0 ) {
                            int enableWeight = HeroData.userData.weight - ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight );
                            ItemManager.ItemRow finedEquip = null;
                            foreach( ItemManager.ItemRow item in armor_box ) {
                                if( enableWeight >= item.nowWeight() ) {
                                    finedEquip = item;
                                    break;
                                }
                            }

                            if( finedEquip == null ) {
                                finedEquip = enableArmor[0];
                            }

                            if( finedEquip != null ) {
                                needAutoItems[3] = new AutoEquipItem( finedEquip, 0 );
                            }
                        }

                        if( HeroData.userData.weight < ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ) ) {
                            Debug.Log( "Weight orver!! weight = " + ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight ).ToString() );
                            if( needAutoItems[0].flag == 0 ) {
                                int enableWeight = HeroData.userData.weight - ( needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight );
                                ItemManager.ItemRow finedEquip = null;
                                foreach( ItemManager.ItemRow item in sword_box ) {
                                    if( enableWeight >= item.nowWeight() ) {
                                        finedEquip = item;
                                        break;
                                    }
                                }

                                if( finedEquip == null ) {
                                    finedEquip = enableSword[0];
                                }

                                if( finedEquip != null ) {
                                    needAutoItems[0] = new AutoEquipItem( finedEquip, 0 );
                                }
                            }
                        }
                    }
                }
            }

            // Pass 3 runs whenever pass 1 did. Weapon, helmet, shield and armor each re-pick the
            // strongest row that fits the limit minus the other three, with no fallback. A slot
            // keeps its row if nothing fits, and may upgrade into weight freed earlier.
            if( needAutoItems[0].flag == 0 ) {
                int enableWeight = HeroData.userData.weight - ( needAutoItems[1].weight + needAutoItems[2].weight + needAutoItems[3].weight );
                ItemManager.ItemRow finedEquip = null;
                foreach( ItemManager.ItemRow item in sword_box ) {
                    if( enableWeight >= item.nowWeight() ) {
                        finedEquip = item;
                        break;
                    }
                }

                if( finedEquip != null ) {
                    needAutoItems[0] = new AutoEquipItem( finedEquip, 0 );
                }
            }

            if( needAutoItems[1].flag == 0 ) {
                int enableWeight = HeroData.userData.weight - ( needAutoItems[0].weight + needAutoItems[2].weight + needAutoItems[3].weight );
                ItemManager.ItemRow finedEquip = null;
                foreach( ItemManager.ItemRow item in helmet_box ) {
                    if( enableWeight >= item.nowWeight() ) {
                        finedEquip = item;
                        break;
                    }
                }

                if( finedEquip != null ) {
                    needAutoItems[1] = new AutoEquipItem( finedEquip, 0 );
                }
            }

            if( needAutoItems[2].flag == 0 ) {
                int enableWeight = HeroData.userData.weight - ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[3].weight );
                ItemManager.ItemRow finedEquip = null;
                foreach( ItemManager.ItemRow item in shield_box ) {
                    if( enableWeight >= item.nowWeight() ) {
                        finedEquip = item;
                        break;
                    }
                }

                if( finedEquip != null ) {
                    needAutoItems[2] = new AutoEquipItem( finedEquip, 0 );
                }
            }


            if( needAutoItems[3].flag == 0 ) {
                int enableWeight = HeroData.userData.weight - ( needAutoItems[0].weight + needAutoItems[1].weight + needAutoItems[2].weight );
                ItemManager.ItemRow finedEquip = null;
                foreach( ItemManager.ItemRow item in armor_box ) {
                    if( enableWeight >= item.nowWeight() ) {
                        finedEquip = item;
                        break;
                    }
                }

                if( finedEquip != null ) {
                    needAutoItems[3] = new AutoEquipItem( finedEquip, 0 );
                }
            }
        }

        // The array always holds four entries, which the caller reads by fixed index.
        return needAutoItems;
    }

    /// <summary>
    /// Splits the weight left after fixed slots among the unfixed ones by fixed shares: weapon 20,
    /// helmet 15, shield 25, armor 40. It returns -1 when the target slot is itself fixed, and 0
    /// when fixed items use up the whole limit.
    /// </summary>
    private int GetEquipableWeight( ItemData.ITEM_KIND _target_kind, AutoEquipItem[] _now_items ) {
        int enableWeight = 0;
        Dictionary<ItemData.ITEM_KIND, int> weightList = new Dictionary<ItemData.ITEM_KIND, int>() {
            {ItemData.ITEM_KIND.EQ_WEAPON, 20},
            {ItemData.ITEM_KIND.EQ_HELM, 15},
            {ItemData.ITEM_KIND.EQ_SHIELD, 25},
            {ItemData.ITEM_KIND.EQ_ARMOR, 40}
        };

        int weight = HeroData.userData.weight;
        int percent = 0;
        // percent sums the shares of every unfixed slot, the target included.
        foreach( AutoEquipItem item in _now_items ) {
            if( item.flag == 1 ) {
                if( _target_kind == item.kind ) {
                    return -1;
                }

                weight -= item.weight;
            } else {
                percent += weightList[item.kind];
            }
        }

        if( 0 < weight ) {
            // With a limit of 100 and the weapon fixed at 30, weight becomes 70 and percent 80, so
            // the helmet gets (int)(70*15/80) = 13. With nothing fixed, percent is 100 and the
            // helmet gets 15.
            enableWeight = (int)( weight * ( (float)weightList[_target_kind] / (float)percent ) );
        }

        return enableWeight;
    }


    /// <summary>
    /// 戻る.
    /// </summary>
    public override void BackButton() {
        // Leaves this screen for the KoARoom sequence.
        ChangeSequence( "KoARoom" );
    }

    /// <summary>
    /// Snapshot of one candidate row. Attack, defence and weight are copied as ints when it is
    /// constructed.
    /// </summary>
    public class AutoEquipItem {
        public int flag;
        public ItemManager.ItemRow row;
        public ItemData.ITEM_KIND kind;
        public int atk;
        public int def;
        public int weight;

        public AutoEquipItem( ItemManager.ItemRow _row, int _flag ) {
            row = _row;

            kind = row.getEquipKind();
            // A row whose equip kind is NONE is stored with flag -1, no row and zero stats, so it
            // adds nothing to weight sums.
            if( kind == ItemData.ITEM_KIND.NONE ) {
                flag = -1;
                row = null;
                atk = def = weight = 0;
                return;
            }

            flag = _flag;
            atk = row.nowAtk();
            def = row.nowDef();
            weight = row.nowWeight();
        }
    }
}
