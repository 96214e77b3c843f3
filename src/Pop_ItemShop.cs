/*
 * Shows a popup that lists things to buy: real-money gem packs, or items priced in gems. It also
 * runs the confirm-and-buy dialogs for each row. PopupShopPage opens the popup, runs a
 * connectivity check, refreshes user data with two chained update commands, then fetches the
 * matching catalogue and builds a scroll list. Each row opens MeatShopWindow, AddCapacityWindow,
 * ItemShopWindow or GemShopWindow. The gem-spending dialogs send NwCmdUseGem; on success they
 * apply the purchase locally, copy the server's gem count into HeroData and save.
 * SequenceManager.CanResumeReboot is cleared when a purchase starts and restored by the result
 * handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pop item shop.
/// </summary>
public class Pop_ItemShop : SeqPopup
{
    /// <summary>
    /// The button base.
    /// </summary>
    public Transform buttonBase;

    /// <summary>
    /// Set from PopupShopPage once the catalogue type is known, before any list data arrives.
    /// </summary>
    public UILabel titleLabel;
    public UILabel haveLabel;

    /// <summary>
    /// The close event.
    /// </summary>
    private Action closeEvent;

#region Overrides
    /// <summary>
    /// Runs the base popup update first, then refreshes the gem label.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // Rewritten every frame, so the label follows HeroData after any purchase without an
        // explicit refresh call. The custom format adds group separators, so 12345 gems shows as
        // "12,345" followed by the counter suffix, in the current culture's separator.
        this.haveLabel.text = string.Format("{0:#,0}個", HeroData.userData.gem);
    }

    /// <summary>
    /// Invoking the close callback here means it fires whenever the popup object is destroyed,
    /// whichever path closed it. That includes the network-failure closes in PopupShopPage.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // closeEvent is optional and defaults to null in PopupShopPage, hence the guard.
        if(this.closeEvent != null)
        {
            this.closeEvent();
        }
    }
#endregion

#region Privates
    /// <summary>
    /// Creates the list.
    /// </summary>
    /// <returns>The list.</returns>
    private ScrollListLight CreateList()
    {
        // The list is a fixed 620 units wide, and 120 units shorter than the room layout height
        // returned by AspectLayout.
        Vector2 area = new Vector2(620f, AspectLayout.getRoomLayoutHeight(false, true, true) - 120);
        // The list is generated under buttonBase, so that transform must be assigned in the
        // prefab. It is anchored to the top and resized to the aspect class derived from the area
        // height.
        ScrollListLight rtn = ScrollListGenerator.Generate(this.buttonBase.gameObject, area, new Vector2(-10f, -10f), AspectLayout.CompareAspectFromArea( (int)area.y ), ResizeAnchor.Top);
        // The list takes the depth just above the current button blocker. The blocker counter then
        // moves up by two. For example, with a blocker depth of 10 the list gets 11 and the
        // counter becomes 12, so a later layer stacks above this list.
        rtn.SetDepth(button_blocker_depth+1, this.button_blocker_depth+1);
        this.button_blocker_depth += 2;
        return rtn;
    }

    /// <summary>
    /// ItemType
    /// </summary>
    private enum ItemType
    {
        /// <summary>
        /// The explicit values matter: the item-shop switch compares them against item_id from the
        /// server, alongside the numeric ids 1200 and 1600.
        /// </summary>
        Meat = 1,
        AddBox = 2,
    }
#endregion

#region Statics
    /// <summary>
    /// Popups the shop page.
    /// </summary>
    /// <param name="isGemShop">If set to <c>true</c> is gem shop.</param>
    /// <param name="closeEvent">Close event.</param>
    public static void PopupShopPage(bool isGemShop, Action closeEvent = null)
    {
        // The shop is opened on top of the current popup when one exists, otherwise from the
        // sequence base, so it can be called from either context.
        Pop_ItemShop rtn;
        if(SequenceManager.Instance.CurPopup)
        {
            rtn = SequenceManager.Instance.OpenPopupFromPopup("ItemShop", Vector3.zero, SequenceManager.Instance.CurPopup).GetComponent<Pop_ItemShop>();
        }
        else
        {
            rtn = SequenceManager.Instance.OpenPopupFromSeqBase("ItemShop", Vector3.zero).GetComponent<Pop_ItemShop>();
        }
        // Stored before any network work starts, so the callback still fires if the checks below
        // close the popup.
        rtn.closeEvent = closeEvent;

        /// 通信チェック
        NwCommCheck.Instance.StartCommCheck(true, true, true, delegate(NwCommCheck.STATUS _status) {
            // Any non-success status closes the shop. Only the tutorial status additionally shows
            // a warning.
            if (_status != NwCommCheck.STATUS.DONE_SUCCESS) {
                /// 失敗
                rtn.Close();
                if (_status == NwCommCheck.STATUS.DONE_ERROR_TUTORIAL) {
                    WarningManager.Instance.PopupWarning("チュートリアル中", "チュートリアルを終わらせましょう！", 0, true, null, false);
                }
            } else {
                // The two user-data update commands run strictly in order: cmd2 is created and
                // sent only from cmd1's success callback, and the catalogue request only from
                // cmd2's. A failure at any step closes the shop.
                NwCmdUserDataUpdateV2P1 cmd1 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
                cmd1.SetCallBack(delegate {
                    NwCmdUserDataUpdateV2P2 cmd2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
                    cmd2.SetCallBack(delegate {
                        /// リストの生成
                        if(isGemShop)
                        {
                            // Every gem-pack row uses item row 1400 for its icon, whatever the
                            // pack is. The price is shown in yen rather than gems.
                            rtn.titleLabel.text = "ジェムショップ";
                            NwCmdPurchaseGetlist cmdGem = NwManager.Instance.GetCmd<NwCmdPurchaseGetlist>();
                            cmdGem.SetCallBack(delegate {
                                List<NwCmdPurchaseGetlist.ShopInfo> shopList = cmdGem.shopList;
                                // Row count comes from the fetched list. The callback fills one
                                // row object per index with data from shopList at that index.
                                rtn.CreateList().Init(shopList.Count, "ItemShopItem", delegate(int index, GameObject obj) {
                                    ItemShopItem item = obj.GetComponent<ItemShopItem>();
                                    NwCmdPurchaseGetlist.ShopInfo data = shopList[index];

                                    string priceText = string.Format("価格：{0}円", data.price);
                                    // The click handler captures this row's ShopInfo, so each
                                    // button opens the gem dialog for its own pack.
                                    item.Set(ItemData.getRowData(1400), data.name, priceText, delegate {
                                        Pop_ItemShop.GemShopWindow(data);
                                    });
                                }, null);
                            }, delegate(NetworkError err) {
                                rtn.Close();
                            });
                            // The callbacks are registered before ExecCmd, so the response is
                            // handled whichever way it arrives.
                            cmdGem.ExecCmd();
                        }
                        else
                        {
                            /// 通信
                            NwCmdShopGetlist cmd = NwManager.Instance.GetCmd<NwCmdShopGetlist>();

                            /// ボタンの設定
                            rtn.titleLabel.text = "アイテムショップ";
                            // The item catalogue's response builds the same kind of list, priced
                            // in gems.
                            cmd.SetCallBack(delegate {
                                List<NwCmdShopGetlist.ShopInfo> shopList = cmd.shopList;

                                /// リスト生成
                                rtn.CreateList().Init(shopList.Count, "ItemShopItem", delegate(int index, GameObject obj) {
                                    ItemShopItem item = obj.GetComponent<ItemShopItem>();
                                    NwCmdShopGetlist.ShopInfo data = shopList[index];
                                    string priceText = string.Format("価格：{0}ジェム", data.price);

                                    // Items are routed by id. Either 1 or 1200 opens the meat
                                    // dialog with row 1200's icon. Either 2 or 1600 opens the
                                    // capacity dialog with row 1600's icon. Any other id uses its
                                    // own item row and opens the generic item dialog with that id.
                                    switch(data.item_id)
                                    {
                                    case (int)ItemType.Meat:
                                    case 1200:
                                        item.Set(ItemData.getRowData(1200), data.name, priceText, delegate {
                                            Pop_ItemShop.MeatShopWindow(data, rtn);
                                        });
                                        break;

                                    case (int)ItemType.AddBox:
                                    case 1600:
                                        item.Set(ItemData.getRowData(1600), data.name, priceText, delegate {
                                            Pop_ItemShop.AddCapacityWindow(data, rtn);
                                        });
                                        break;

                                    // The generic path relies on ItemData.getRowData having a row
                                    // for data.item_id, both for the icon here and for the name in
                                    // ItemShopWindow.
                                    default:
                                        item.Set(ItemData.getRowData(data.item_id), data.name, priceText, delegate {
                                            Pop_ItemShop.ItemShopWindow(data, rtn, data.item_id);
                                        });
                                        break;
                                    }
                                }, null);

                            }, delegate(NetworkError err) {
                                rtn.Close();
                            });
                            cmd.ExecCmd();
                        }
                    }, delegate(NetworkError err) {
                        rtn.Close();
                    });
                    // Sent only after cmd2's callbacks are set; cmd1's success callback is what
                    // triggers this send.
                    cmd2.ExecCmd(true);
                }, delegate(NetworkError err) {
                    rtn.Close();
                });
                // Starts the chain. Nothing further runs until cmd1 responds.
                cmd1.ExecCmd(true);
            }
        });
    }

    /// <summary>
    /// 肉屋のウィンドウ表示
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="thisWindow">This window.</param>
    public static void MeatShopWindow(NwCmdShopGetlist.ShopInfo data, Pop_ItemShop thisWindow)
    {
        /// 警告ウィンドウ表示
        Pop_SystemMessage.PopupMoneyCheckMessage(string.Format("{0}ジェム消費して、\n肉を{1}個購入します。", data.price, data.count), data.price, delegate(Pop_SystemMessage _window) {
            // The purchase runs only when the player presses the confirm button that
            // PopupMoneyCheckMessage's setup callback adds.
            _window.AddButton(Pop_SystemMessage.ButtonType.Yes, "購入する", delegate {
                // Cleared while the gem request is in flight, and set back in the response handler
                // once the result is applied.
                SequenceManager.Instance.CanResumeReboot = false;
                NwCmdUseGem cmd = NwManager.Instance.GetCmd<NwCmdUseGem>();
                cmd.SetCallBack(delegate {
                    // A zero responce_error means the server accepted the spend. Any other value
                    // is treated as not enough gems.
                    if(cmd.responce_error == 0)
                    {
                        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se036);

                        /// 装備を与える
                        for(int i = 0; i < data.count; i++)
                        {
                            // Called once per unit, so a pack with count 5 adds five meat items
                            // one at a time.
                            ItemManager.addMeatItem(true);
                        }

                        // The gem total comes from the server's response rather than a local
                        // subtraction, then the status is saved.
                        HeroData.setGem(cmd.responce_gem_count);
                        SaveDataManager.saveStatus();
                    }
                    else
                    {
                        WarningManager.Instance.PopupWarning(string.Empty, "ジェムが足りません！", 0, true, null, false);
                    }
                    // The confirm window closes on both the accepted and refused outcomes.
                    _window.Close();
                    SequenceManager.Instance.CanResumeReboot = true;
                }, delegate(NetworkError err) {
                    // A network failure warns the player, returns to the title once the warning is
                    // dismissed, and closes both this dialog and the shop popup.
                    WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nタイトル画面に戻ります", 0, true, delegate(int error) {
                        main.Instance.ToTitle();
                    }, false);
                    _window.Close();
                    thisWindow.Close();
                });


                // The arguments are evaluated at call time, so the capacity and meat count sent
                // are the values from before this purchase is applied.
                cmd.ExecCmd(3, data.price, HeroData.userData.item_capacity, ItemManager.getMeatItemCnt());
            });
        });
    }

    /// <summary>
    /// 袋枠増やすウィンドウ表示
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="thisWindow">This window.</param>
    private static void AddCapacityWindow(NwCmdShopGetlist.ShopInfo data, Pop_ItemShop thisWindow)
    {
        // The dialog is offered only if the new capacity stays within the configured maximum. For
        // example, with capacity 90, a pack of 10 and a maximum of 100, 100 is allowed; from 95 it
        // would reach 105 and the refusal message is shown instead.
        if(HeroData.userData.item_capacity + data.count <= HeroData.gameConfig.item_capacity_max)
        {
            /// 警告ウィンドウ表示
            Pop_SystemMessage.PopupMoneyCheckMessage(string.Format("{0}ジェム消費して、\n装備BOXを\n{1}枠拡張します。", data.price, data.count), data.price, delegate(Pop_SystemMessage _window) {
                _window.AddButton(Pop_SystemMessage.ButtonType.Yes, "拡張する", delegate {
                    SequenceManager.Instance.CanResumeReboot = false;
                    NwCmdUseGem cmd = NwManager.Instance.GetCmd<NwCmdUseGem>();
                    cmd.SetCallBack(delegate {
                        // On acceptance the capacity increase is applied locally by adding
                        // data.count to item_capacity.
                        if(cmd.responce_error == 0)
                        {
                            SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se036);

                            /// 装備枠追加
                            HeroData.userData.item_capacity += data.count;

                            // As with meat, the gem count is taken from the server before the
                            // status is saved.
                            HeroData.setGem(cmd.responce_gem_count);
                            SaveDataManager.saveStatus();
                        }
                        else
                        {
                            WarningManager.Instance.PopupWarning(string.Empty, "ジェムが足りません！", 0, true, null, false);
                        }
                        _window.Close();
                        SequenceManager.Instance.CanResumeReboot = true;
                    }, delegate(NetworkError err) {
                        WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nタイトル画面に戻ります", 0, true, delegate(int error) {
                            main.Instance.ToTitle();
                        }, false);
                        _window.Close();
                        thisWindow.Close();
                    });

                    // Sends 4 as the first argument where the meat and item dialogs send 3. The
                    // capacity passed is the value before the increase.
                    cmd.ExecCmd(4, data.price, HeroData.userData.item_capacity, ItemManager.getMeatItemCnt());
                });
            });
        }
        else
        {
            // The refusal window has only a close button, with no sound.
            Pop_SystemMessage rtn = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message);
            rtn.Message("これ以上拡張できません。", "装備BOXはこれ以上拡張できません。");
            rtn.AddButton(Pop_SystemMessage.ButtonType.No, "閉じる", rtn.Close, SoundUtil.SE.SE_NA);
        }
    }

    /// <summary>
    /// アイテムショップのウィンドウ表示
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="thisWindow">This window.</param>
    public static void ItemShopWindow(NwCmdShopGetlist.ShopInfo data, Pop_ItemShop thisWindow, int itemId)
    {
        /// 警告ウィンドウ表示
        ItemData.Row item = ItemData.getRowData(itemId);
        // The item's display name comes from the local item table row for itemId, not from the
        // shop data's name.
        Pop_SystemMessage.PopupMoneyCheckMessage(string.Format("{0}ジェム消費して、\n{1}を{2}個購入します。", data.price, item.item_name, data.count), data.price, delegate(Pop_SystemMessage _window) {
            _window.AddButton(Pop_SystemMessage.ButtonType.Yes, "購入する", delegate {
                SequenceManager.Instance.CanResumeReboot = false;
                NwCmdUseGem cmd = NwManager.Instance.GetCmd<NwCmdUseGem>();
                cmd.SetCallBack(delegate {
                    // On acceptance the items are added, gems are taken from the response and the
                    // status is saved, all before the user-data refresh starts.
                    if(cmd.responce_error == 0)
                    {
                        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se036);

                        /// 装備を与える
                        ItemManager.addItem(itemId, data.count);

                        // Set before the refresh commands so the local gem total is already
                        // correct while they run.
                        HeroData.setGem(cmd.responce_gem_count);
                        SaveDataManager.saveStatus();

                        /// 更新
                        NwCmdUserDataUpdateV2P1 cmd1 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();
                        // After a successful purchase the two user-data update commands run again
                        // in order. The confirm window stays open, and CanResumeReboot stays
                        // false, until cmd2 finishes or either command fails.
                        cmd1.SetCallBack(delegate {
                            NwCmdUserDataUpdateV2P2 cmd2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();
                            cmd2.SetCallBack(delegate {
                                // Close and the flag restore happen on success and on both failure
                                // callbacks alike, so the dialog always ends once the refresh
                                // chain stops.
                                _window.Close();
                                SequenceManager.Instance.CanResumeReboot = true;

                            }, delegate(NetworkError err) {
                                _window.Close();
                                SequenceManager.Instance.CanResumeReboot = true;
                            });
                            cmd2.ExecCmd(true);
                                
                        }, delegate(NetworkError err) {
                            _window.Close();
                            SequenceManager.Instance.CanResumeReboot = true;
                        });
                        cmd1.ExecCmd(true);
                    }
                    else
                    {
                        // On refusal there is no refresh; the window closes and the flag is
                        // restored straight away.
                        WarningManager.Instance.PopupWarning(string.Empty, "ジェムが足りません！", 0, true, null, false);
                        _window.Close();
                        SequenceManager.Instance.CanResumeReboot = true;
                    }

                }, delegate(NetworkError err) {
                    WarningManager.Instance.PopupWarning(string.Empty, "通信できませんでした。\nタイトル画面に戻ります", 0, true, delegate(int error) {
                        main.Instance.ToTitle();
                    }, false);
                    _window.Close();
                    thisWindow.Close();
                });


                // The same first argument as the meat purchase; the meat count is read before
                // anything changes.
                cmd.ExecCmd(3, data.price, HeroData.userData.item_capacity, ItemManager.getMeatItemCnt());
            });
        });
    }

    /// <summary>
    /// ジェムショップウィンドウ
    /// </summary>
    /// <param name="data">Data.</param>
    private static void GemShopWindow(NwCmdPurchaseGetlist.ShopInfo data)
    {
        /// 警告ウィンドウ表示
        Pop_SystemMessage window = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_MoneyCheck);
        // Shows the gem total before the purchase and the total it would become, computed locally.
        // For example, 500 held plus a pack of 100 shows 600.
        window.MoneyCheckMessage(
            string.Format("{0}円で\nジェムを{1}個\n購入しますか？", data.price, data.count),
            "購入前のジェム所持数", HeroData.userData.gem,
            "購入後のジェム所持数", HeroData.userData.gem + data.count
        );

        // The purchase path clears CanResumeReboot up front. Every result dialog restores it when
        // its confirm button is pressed.
        window.AddButton(Pop_SystemMessage.ButtonType.Yes, "購入する", delegate {
            SequenceManager.Instance.CanResumeReboot = false;

            // When BuyGemManager reports it cannot purchase, the confirm window closes and an
            // error dialog appears instead of starting a purchase.
            if(BuyGemManager.Instance.CanPurchase())
            {
                // The result arrives as an integer code in the callback. Codes 1 and 3 show the
                // same failure message, 2 shows the cancellation message, and any other value
                // plays the purchase sound and shows the thank-you message.
                BuyGemManager.Instance.StartPurchase
                (
                    data,
                    delegate(int err) {
                        // The confirm window is closed before any result dialog opens, for every
                        // code.
                        window.Close();
                        if (err == 1) {
                            Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message, delegate(Pop_SystemMessage _warning){
                                _warning.Message("購入不可", "購入できませんでした");
                                _warning.AddButton(Pop_SystemMessage.ButtonType.Yes, "確認", delegate{
                                    _warning.Close();
                                    SequenceManager.Instance.CanResumeReboot = true;
                                }, SoundUtil.SE.SE_NA);
                            });
                        } else if (err == 2) {
                            // Same dialog shape as the other branches: a single confirm button
                            // that closes the message and restores CanResumeReboot.
                            Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message, delegate(Pop_SystemMessage _warning){
                                _warning.Message("キャンセル", "キャンセルしました");
                                _warning.AddButton(Pop_SystemMessage.ButtonType.Yes, "確認", delegate{
                                    _warning.Close();
                                    SequenceManager.Instance.CanResumeReboot = true;
                                }, SoundUtil.SE.SE_NA);
                            });
                        } else if (err == 3) {
                            // Shows the same text as code 1.
                            Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message, delegate(Pop_SystemMessage _warning){
                                _warning.Message("購入不可", "購入できませんでした");
                                _warning.AddButton(Pop_SystemMessage.ButtonType.Yes, "確認", delegate{
                                    _warning.Close();
                                    SequenceManager.Instance.CanResumeReboot = true;
                                }, SoundUtil.SE.SE_NA);
                            });
                        } else {
                            // Any code other than 1, 2 or 3 reaches this branch, including 0.
                            Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message, delegate(Pop_SystemMessage _warning){
                                SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se036);
                                _warning.Message("ありがとう", "ジェムを購入しました");
                                _warning.AddButton(Pop_SystemMessage.ButtonType.Yes, "確認", delegate{
                                    _warning.Close();
                                    SequenceManager.Instance.CanResumeReboot = true;
                                }, SoundUtil.SE.SE_NA);
                            });
                        }
                    }
                );
            }
            else
            {
                // CanResumeReboot was already cleared above, so this error dialog also restores it
                // when confirmed.
                window.Close();
                Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Small_Message, delegate(Pop_SystemMessage _warning){
                    _warning.Message("エラー", "現在購入できません。");
                    _warning.AddButton(Pop_SystemMessage.ButtonType.Yes, "確認", delegate{
                        _warning.Close();
                        SequenceManager.Instance.CanResumeReboot = true;
                    }, SoundUtil.SE.SE_NA);
                });
            }
        }, SoundUtil.SE.SE_NA);

        // The decline button only closes the window; CanResumeReboot is not touched on this path.
        window.AddButton(Pop_SystemMessage.ButtonType.No, "やめとく", delegate {
            window.Close();
        }, SoundUtil.SE.SE_NA);
    }
#endregion
}
