/*
 * Shows one quest entry. Set stores the quest row and fills the name, tag, background, number and
 * meat icons. Every widget except the name label is checked for null and skipped when unassigned.
 */
using UnityEngine;

/*=================================================================================================
クエストアイテム
=================================================================================================*/
public class QuestItem : MonoBehaviour
{
	/*=================================================================================================
	Public Member
	=================================================================================================*/
	/**
	 * クエストボタン
	 */
	public UIButton button;

	/**
	 * クエスト名テキスト
	 */
	public UILabel questName;

	/**
	 * フラグスプライト
	 */
	public UISprite flg;

	/**
	 * 背景画像スプライト
	 */
	public UISprite backGround;

	/**
	 * 番号ラベル
	 */
	public UILabel number;

	/**
	 * 残り挑戦回数に対する肉マイム表示用ゲームオブジェクト
	 */
	public GameObject[] meat;

	public QuestData.Row questData;
	
	/*=================================================================================================
	Public Method
	=================================================================================================*/
	/**
	 * クエストアイテムを表示する
	 * @param data クエストデータ
	 */
	public void Set( QuestData.Row data )
	{
		this.questData     = data;
		this.questName.text= data.quest_name;

		if( this.flg != null)
		{
			// Both shown branches reactivate the tag, so an item whose tag was hidden earlier
			// shows it again.
			if( FlagManager.Quest.IsClear( data ) )
			{
				this.flg.gameObject.SetActive(true);
				this.flg.spriteName = "tag_crear_DZ";
			}
			else if( ! FlagManager.Quest.IsNew( data ) )
			{
				this.flg.gameObject.SetActive( false );
			}
			else
			{
				this.flg.gameObject.SetActive(true);
				this.flg.spriteName = "tag_new_DZ";
			}
		}

		QuestData.RowBgMaster bgrow = QuestData.getBgMasterRowData( data.bg_id );

		if( null != this.backGround )
		{
			// A missing background row falls back to the "01" value.
			if( null != bgrow )	{ this.backGround.spriteName = string.Format( "m{0:D2}_DZ", bgrow.data );	}
			else				{ this.backGround.spriteName = string.Format( "m{0:D2}_DZ", "01" );			}
		}

		if( null != this.number )
		{
			this.number.text = data.number.ToString();
		}

		if(null != this.meat)
		{
			// use_meat sets how many leading icons show. With 2 and three icons, the first two
			// show and the third hides; zero or less hides them all.
			int meatCount = data.use_meat;
			
			for(int i = 0; i < this.meat.Length; i++)
			{
				if(i < meatCount)	{ this.meat[i].SetActive(true);	}
				else				{ this.meat[i].SetActive(false);}
			}
		}
	}
}
