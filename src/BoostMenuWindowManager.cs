/*
 * Drives the battle boost menu. OpenBoostMenu records the enemy type, shows at most one weakness
 * effect and starts the menu with two callbacks that rewrite the button label as the boost count
 * changes. OnDecide sets a static decided flag and closes both menu and popup, so other code can
 * poll IsDecide without holding this component.
 */
using UnityEngine;

public class BoostMenuWindowManager : MonoBehaviour {
    public UILabel label;
    public UILabel label_button;
    public GameObject go_tutorial_effect_sword;
    public GameObject go_tutorial_effect_bow;
    public GameObject go_tutorial_effect_magicbook;
    public Pop_WindowBoostMenu pop_up;
    public BattleBoostMenuManager3 boost_menu;

    /// <summary>
    /// Static, so all instances share it. Start and OpenBoostMenu reset it, and only OnDecide sets
    /// it.
    /// </summary>
    static bool is_decide = false;

    private int enemy_type;

    public static bool IsDecide
    {
        get
        {
            return is_decide;
        }
    }

	void Start () 
	{
        is_decide = false;
        // Converts a screen point to world space with the main camera and moves this object there.
        // Both screen coordinates use AspectLayout.ScreenWidth.
        Vector3 pos = main.Instance.main_camera.ScreenToWorldPoint(new Vector3(AspectLayout.ScreenWidth / 2f, AspectLayout.ScreenWidth / 2f, 0));
        transform.position = pos;		
	}

    // 出現させる
    void Open()
    {
    }

    // 削除する
    void Close()
    {
        if (null != pop_up)
        {
            pop_up.Close();
        }
    }

    // ブーストメニューの表示開始
    public void OpenBoostMenu(int _enemy_type, bool with_weak_effect)
    {
        enemy_type = _enemy_type;
        
        is_decide = false;
        // Without a boost_menu, the only effect of this method is storing the enemy type and
        // clearing the flag.
        if (null != boost_menu)
        {
            Open();
            // 弱点エフェクトを表示する
            if (with_weak_effect)
            {
                BoostButtonController3.KIND kind = ItemData.GetEnemyWeakWeapon(enemy_type);
                if (kind == BoostButtonController3.KIND.SWORD)
                {
                    if (null != go_tutorial_effect_sword)
                    {
                        go_tutorial_effect_sword.SetActive(true);
                    }
                    if (null != go_tutorial_effect_bow)
                    {
                        go_tutorial_effect_bow.SetActive(false);               
                    }
                    if (null != go_tutorial_effect_magicbook)
                    {
                        go_tutorial_effect_magicbook.SetActive(false);      
                    }
                }
                else if (kind == BoostButtonController3.KIND.BOW)
                {
                    if (null != go_tutorial_effect_sword)
                    {
                        go_tutorial_effect_sword.SetActive(false);
                    }
                    if (null != go_tutorial_effect_bow)
                    {
                        go_tutorial_effect_bow.SetActive(true);                    
                    }
                    if (null != go_tutorial_effect_magicbook)
                    {
                        go_tutorial_effect_magicbook.SetActive(false);                       
                    }
                }
                else if (kind == BoostButtonController3.KIND.MAGIC_BOOK)
                {
                    if (null != go_tutorial_effect_sword)
                    {
                        go_tutorial_effect_sword.SetActive(false);
                    }
                    if (null != go_tutorial_effect_bow)
                    {
                        go_tutorial_effect_bow.SetActive(false);                  
                    }
                    if (null != go_tutorial_effect_magicbook)
                    {
                        go_tutorial_effect_magicbook.SetActive(true);                  
                    }
                }
                else
                {
                    if (null != go_tutorial_effect_sword)
                    {
                        go_tutorial_effect_sword.SetActive(false);                
                    }
                    if (null != go_tutorial_effect_bow)
                    {
                        go_tutorial_effect_bow.SetActive(false);                   
                    }
                    if (null != go_tutorial_effect_magicbook)
                    {
                        go_tutorial_effect_magicbook.SetActive(false);                    
                    }
                }
            }
            else
            {
                if (null != go_tutorial_effect_sword)
                {
                    go_tutorial_effect_sword.SetActive(false);                    
                }
                if (null != go_tutorial_effect_bow)
                {
                    go_tutorial_effect_bow.SetActive(false);                   
                }
                if (null != go_tutorial_effect_magicbook)
                {
                    go_tutorial_effect_magicbook.SetActive(false);                   
                }
            }
            // Resets the selection before StartMenu so the menu opens with a fresh count. The two
            // callbacks then keep the label in step with the selection.
            boost_menu.ResetBoostSlect();
            boost_menu.StartMenu(this.onDecideBoostCount, this.onResetBoostCount);
        }
    }

    public void CloseBoostMenu()
    {
        if (null != boost_menu)
        {
            boost_menu.FinishMenu();
        }
        Close();
    }

    // 決定ボタンが押された
    public void OnDecide()
    {
        // The flag is set before closing, so it is already true while the menu finishes.
        is_decide = true;
        CloseBoostMenu();
    }

    private void onDecideBoostCount(BoostButtonController3.KIND _kind, int _boost_count)
    {
        if (null != label_button)
        {
            // Maps the count to a level. A count of 0 gives 0, a count up to boost_count[1] gives
            // 1, a count up to boost_count[2] gives 2, and anything higher gives 3. The level
            // indexes boost_names, whose four entries cover 0 to 3.
            int boost_lv = _boost_count == 0 ? 0 : ( BoostButtonController3.boost_count[1] >= _boost_count ? 1 : (
                BoostButtonController3.boost_count[2] >= _boost_count ? 2 : 3 ) );

            // The match suffix depends only on enemy_type, not on the chosen weapon kind.
            bool match = ItemData.IsBoostMatch(enemy_type);

            string text = "通常攻撃";

            string[] boost_names = new string[]
            {
                "通常攻撃",
                "小攻撃",
                "中攻撃",
                "大攻撃",
            };
            // Any kind other than the three weapons keeps the default label text.
            switch( _kind )
            {
            case BoostButtonController3.KIND.SWORD:
                text = string.Format("剣を{0}個消費して{1}{2}", _boost_count, boost_names[boost_lv], ( match ? "（相性OK！）" : string.Empty ) );
                break;
            case BoostButtonController3.KIND.BOW:
                text = string.Format("弓を{0}個消費して{1}{2}", _boost_count, boost_names[boost_lv], ( match ? "（相性OK！）" : string.Empty ) );
                break;
            case BoostButtonController3.KIND.MAGIC_BOOK:
                text = string.Format("魔導書を{0}個消費して{1}{2}", _boost_count, boost_names[boost_lv], ( match ? "（相性OK！）" : string.Empty ) );
                break;
            }

            label_button.text = text;
        }
    }

    private void onResetBoostCount()
    {
        if (null != label_button)
        {
            // Restores the same text as boost_names[0].
            label_button.text = "通常攻撃";
        }
    }
}
