/*
 * Builds a gacha confirmation popup for one GachaInfo. It decides which of two button sets handles
 * currency pulls and which handles ticket pulls, fills in the balance text, and wires each button
 * to StartGacha with a pull count. The currency is gems when use_gem_count is not -1 and medals
 * otherwise. Ticket controls appear only when use_item_id is not -1. StartGacha runs a
 * communication check, then a chain of server commands, each executed from the previous one's
 * success callback: two user-data updates, the gacha request, local updates and a save, two more
 * user-data updates, then the GachaAnim sequence.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Pop_GachaSystemMessage : SeqPopup {

	[System.Serializable]
	public class UIButtons {

		public UIButton singleButton;
		public UIButton multiButton;
		public UIButton longButton;

		private Dictionary<UIButton, UILabel> _cache = new Dictionary<UIButton, UILabel>();

		/// <summary>
		/// Searches the button's children for a UILabel on first use and caches the result, even a
		/// null one, so later lookups skip the search.
		/// </summary>
		private UILabel GetLabel(UIButton button) {
			UILabel label = null;

			if (!_cache.TryGetValue(button, out label)) {
                label = button.GetComponentInChildren<UILabel>();
				_cache.Add(button, label);
			}

			return label;
		}

		public UILabel singleLabel { get { return GetLabel(singleButton); } }
		public UILabel multiLabel { get { return GetLabel(multiButton); } }
		public UILabel longLabel { get { return GetLabel(longButton); } }
	}

	public TextFrame titleLabel;
	public TextFrame haveMoneyLabel;
	public TextFrame restMoneyLabel;
    public GameObject restMoneySingleBase;
	public UILabel restMoneySingle;
    public GameObject restMoneyMultiBase;
	public UILabel restMoneyMultiCount;
	public UILabel restMoneyMulti;
	public TextFrame ticketLabel;

    public UIButtons buttons1;
    public UIButtons buttons2;

	/// <summary>
	/// Set by Init and read by every text setter and by the callbacks that StartGacha registers.
	/// </summary>
	private Seq_GachaMenu.GachaInfo data;

	private UIButtons moneyButtons;
	private UIButtons ticketButtons;

	/// <summary>
	/// Stacks the popup over the currently open popup if there is one, otherwise over the sequence
	/// base, and initializes it before returning it.
	/// </summary>
	public static Pop_GachaSystemMessage PopupForegroundMessage(Seq_GachaMenu.GachaInfo data) {
        Pop_GachaSystemMessage pop;

        if (SequenceManager.Instance.CurPopup) {
            pop = SequenceManager.Instance.OpenPopupFromPopup("GachaSystemMessage", Vector3.zero, SequenceManager.Instance.CurPopup).GetComponent<Pop_GachaSystemMessage>();
        } else {
            pop = SequenceManager.Instance.OpenPopupFromSeqBase("GachaSystemMessage", Vector3.zero).GetComponent<Pop_GachaSystemMessage>();
        }

		pop.Init(data);
        return pop;
	}

	private void Init(Seq_GachaMenu.GachaInfo data) {
		this.data = data;
		bool isMoney = (data.use_item_id == -1);

		// For a gacha with no ticket item, the money controls go in buttons2; for a ticket gacha
		// they go in buttons1, and the ticket controls take the other set.
		if (isMoney) {
			moneyButtons = buttons2;
			ticketButtons = buttons1;
		} else {
			moneyButtons = buttons1;
			ticketButtons = buttons2;
		}

		SetTitleText();
		SetMoneyText();
		SetTicketText();
	}

	private void SetTitleText() {
		// A gem shortage changes the title to a purchase prompt. A medal shortage, or enough
		// currency of either kind, shows the gacha name instead.
		bool isGem = (data.use_gem_count != -1);
		int haveMoney = isGem ? HeroData.userData.gem : HeroData.userData.medal;
		int useMoney =  isGem ? data.use_gem_count : data.use_medal_count;
		bool isInsufficient = haveMoney < useMoney;

		if (isGem && isInsufficient) {
			titleLabel.label.text = "ジェムが不足しています。\nジェムを購入しますか？";

			// The ticket line is added only when the gacha has a ticket item and the player's
			// count of it is nonzero.
			bool haveTicket = data.use_item_id != -1 && ItemManager.getItemCount(data.use_item_id) != 0;

			if (haveTicket) {
				titleLabel.label.text += "\nガチャ券でまわしますか？";
			}

		} else {
			titleLabel.label.text = data.name;
		}
	}

	private void SetMoneyText() {
		// With neither a gem nor a medal cost the gacha is ticket-only, so every money widget is
		// hidden and nothing else is set.
		if (data.use_gem_count == -1 && data.use_medal_count == -1) {
            moneyButtons.longButton.gameObject.SetActive(false);
			moneyButtons.singleButton.gameObject.SetActive(false);
			moneyButtons.multiButton.gameObject.SetActive(false);
			haveMoneyLabel.gameObject.SetActive(false);
			restMoneyLabel.gameObject.SetActive(false);
			restMoneySingleBase.SetActive(false);
            restMoneyMultiBase.SetActive(false);
			return;
		}

		bool isGem = (data.use_gem_count != -1);
		int haveMoney = isGem ? HeroData.userData.gem : HeroData.userData.medal;
		int useMoney =  isGem ? data.use_gem_count : data.use_medal_count;
		string moneyType = isGem ? "ジェム" : "メダル";
		int maxCount = data.max_pull;

		// For example, max_pull 10, 250 held and a cost of 30 give 250 / 30 = 8 pulls. A zero cost
		// skips the division and allows max_pull.
		if (useMoney != 0) {
			maxCount = Mathf.Min(data.max_pull, haveMoney / useMoney);
		}

		// This is also true when maxCount is 0 because funds are short, so a shortage always uses
		// the wide button.
		bool isSingle = maxCount <= 1;
		int restMoney1 = haveMoney - useMoney;
		// Continuing the example: one pull leaves 250 - 30 = 220, and 8 pulls leave 250 - 240 =
		// 10.
		int restMoneyMulti = haveMoney - useMoney * maxCount;

		bool isInsufficient = haveMoney < useMoney;
		bool noTicket = data.use_item_id == -1;
														
		haveMoneyLabel.label.text = string.Format("現在の{0}所持数\n{1:#,0}", moneyType, haveMoney);
		// Three displays are possible: the shortfall, the balance after a single pull, or the
		// label plus the separate widgets showing the one-pull and N-pull balances.
		if (isInsufficient) {
			restMoneySingleBase.SetActive(false);
			restMoneyMultiBase.SetActive(false);
			restMoneyLabel.label.text = string.Format("不足している{0}数\n{1:#,0}", moneyType, useMoney - haveMoney);
		} else if (isSingle) {
			restMoneySingleBase.SetActive(false);
			restMoneyMultiBase.SetActive(false);
			restMoneyLabel.label.text = string.Format("消費後の{0}所持数\n{1:#,0}", moneyType, restMoney1);
		} else {
			restMoneySingleBase.SetActive(true);
			restMoneyMultiBase.SetActive(true);
			restMoneyLabel.label.text = string.Format("消費後の{0}所持数\n/  ", moneyType);
			restMoneySingle.text = string.Format("{0:#,0}", restMoney1);
			this.restMoneyMulti.text = string.Format("{0:#,0}", restMoneyMulti);
			restMoneyMultiCount.text = string.Format("{0}回:", maxCount);
		}

		moneyButtons.singleButton.gameObject.SetActive(!isSingle);
		moneyButtons.multiButton.gameObject.SetActive(!isSingle);
		moneyButtons.longButton.gameObject.SetActive(isSingle);

		if (isGem) {
			if (isInsufficient) {
				moneyButtons.longLabel.text = "購入する";
				// Opens the shop. On return it reruns Init with the same data, so the counts,
				// texts and handlers are rebuilt from the updated balance.
				EventDelegate.Set(moneyButtons.longButton.onClick, delegate{
					Pop_ItemShop.PopupShopPage(true, delegate{
						Init(data);
					});
				});
			} else if (isSingle) {
                // The plain label is used only when there is no ticket alternative and the gacha
                // allows a single pull at most.
                moneyButtons.longLabel.text = (noTicket && data.max_pull == 1) ? "まわす" : "ジェムでまわす";
				EventDelegate.Set(moneyButtons.longButton.onClick, delegate{ StartGacha(1, false); });
			} else {
				moneyButtons.singleLabel.text = "ジェムで1回";
				EventDelegate.Set(moneyButtons.singleButton.onClick, delegate{ StartGacha(1, false); });
				moneyButtons.multiLabel.text = string.Format("ジェムで{0}回", maxCount);
				EventDelegate.Set(moneyButtons.multiButton.onClick, delegate{ StartGacha(maxCount, false); });
			}
		} else {
			if (isInsufficient) {
				// Unlike gems, a medal shortage offers no purchase and just disables the wide
				// button.
				moneyButtons.longButton.isEnabled = false;
				moneyButtons.longLabel.text = "メダルが不足しています";
			} else if (isSingle) {
				// Re-enabled explicitly so that the wide button does not keep a disabled state
				// from earlier.
				moneyButtons.longButton.isEnabled = true;
				moneyButtons.longLabel.text = "まわす";
				EventDelegate.Set(moneyButtons.longButton.onClick, delegate{ StartGacha(1, false); });
			} else {
				moneyButtons.singleLabel.text = "1回まわす";
				EventDelegate.Set(moneyButtons.singleButton.onClick, delegate{ StartGacha(1, false); });
				moneyButtons.multiLabel.text = maxCount + "回まわす";
				EventDelegate.Set(moneyButtons.multiButton.onClick, delegate{ StartGacha(maxCount, false); });
			}
		}
	}

	private void SetTicketText() {
		if (data.use_item_id == -1) {
            ticketButtons.longButton.gameObject.SetActive(false);
            ticketButtons.singleButton.gameObject.SetActive(false);
			ticketButtons.multiButton.gameObject.SetActive(false);
			ticketLabel.gameObject.SetActive(false);
			return;
		}

		int haveItem = ItemManager.getItemCount(data.use_item_id);
		// One ticket per pull. For example, 3 tickets with max_pull 10 give 3 pulls. With 0
		// tickets, maxCount is 0, which counts as both single and insufficient.
		int useMoney = 1;
		int maxCount = Mathf.Min(data.max_pull, haveItem / useMoney);
		bool isSingle = maxCount <= 1;
		bool isInsufficient = haveItem < useMoney;

		ticketLabel.label.text = string.Format("{0} 所持数\n{1}枚", ItemData.getRowData(data.use_item_id).item_name, haveItem);

		ticketButtons.singleButton.gameObject.SetActive(!isSingle);
        ticketButtons.multiButton.gameObject.SetActive(!isSingle);
        ticketButtons.longButton.gameObject.SetActive(isSingle);

		if (isInsufficient) {
			ticketButtons.longButton.isEnabled = false;
			ticketButtons.longLabel.text = "ガチャ券が不足しています";
		} else if (isSingle) {
			ticketButtons.longButton.isEnabled = true;
			ticketButtons.longLabel.text = "ガチャ券でまわす";
			EventDelegate.Set(ticketButtons.longButton.onClick, delegate{ StartGacha(1, true); });
		} else {
			ticketButtons.singleLabel.text = "ガチャ券で1回";
			EventDelegate.Set(ticketButtons.singleButton.onClick, delegate{ StartGacha(1, true); });
			ticketButtons.multiLabel.text = string.Format("ガチャ券で{0}回", maxCount);
			EventDelegate.Set(ticketButtons.multiButton.onClick, delegate{ StartGacha(maxCount, true); });
		}
	}

	/// <summary>
	/// Works out the balances the server is told to expect after the pull. The gem cost is sent as
	/// a total, medals as the remaining count, and tickets as a per-type count array.
	/// </summary>
	private void StartGacha(int pull, bool isTicket) {
		bool isGem = (data.use_gem_count != -1);
		int useGem = 0;
		// This stays at the current medal count for gem and ticket pulls. For a medal pull of 3 at
		// cost 100 from 500, it becomes 200.
		int restMedal = HeroData.userData.medal;
		int[] restTicket = ItemManager.getGachaTicketCounts();
		int useTicketCnt = 0;

		if (isTicket) {
			useTicketCnt = pull;
			// Only the entry for this gacha's ticket type is reduced, by the number of pulls.
			restTicket[ItemManager.getGachaTicketIndex(data.use_item_id)] -= useTicketCnt;
		} else if (isGem) {
			// For example, a cost of 50 gems and 10 pulls gives 500.
			useGem = data.use_gem_count * pull;
		} else {
			restMedal = HeroData.userData.medal - data.use_medal_count * pull;
		}

		//　各種通信チェック
		NwCommCheck.Instance.StartCommCheck(true, true, true, (_status) =>
		{
			// 通信チェック結果がNGなら閉じる
			if(_status != NwCommCheck.STATUS.DONE_SUCCESS)
			{
				// If the check fails, the popup closes without sending any command.
				Close();
				return;
			}

			//　中断不可
			SequenceManager.Instance.CanResumeReboot = false;

			// ユーザー情報の更新 通信
			NwCmdUserDataUpdateV2P1 _cmd = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();

			// 成功コールバック設定
			_cmd.SetCallBack( delegate()
			{
				// 強化画面に入った瞬間の更新を捨てる 通信
				NwCmdUserDataUpdateV2P2 _cmd2 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();

				//　成功コールバック設定
				_cmd2.SetCallBack( delegate()
				{
					// 更新の強制捨て
					HeroData.userData.item_timing_new_border = HeroData.userData.item_timing_next;

					//　ガチャを回す通信
					NwCmdGachaDo gacha_do = NwManager.Instance.GetCmd<NwCmdGachaDo>();
                    // Runs when the gacha command succeeds. A nonzero responce_error shows a
                    // warning that closes the popup when dismissed, and resume-reboot is turned
                    // back on.
                    gacha_do.SetCallBack( delegate() {
						//　通信に成功したら

						//　レスポンスエラー
						if (gacha_do.responce_error != 0) {
							// Codes other than 1 and 2 leave the warning message empty.
							string message = string.Empty;
							switch (gacha_do.responce_error) {
							case 1:
								message = "ジェムが足りません！";
								break;
							case 2:
								message = "期間が過ぎています！";
								break;
							}
							WarningManager.Instance.PopupWarning(string.Empty, message,0,true,delegate(int error) {
								Close();
							},false);

							SequenceManager.Instance.CanResumeReboot = true;

						} else {
							//　ジェムを更新
							HeroData.userData.gem = gacha_do.result_gem_count;
							// Gems take the server's result count, while medals take the locally
							// computed restMedal.
							HeroData.userData.medal = restMedal;

							//　アイテム数を更新
							ItemManager.SetBackupItems(gacha_do.result_item_unq_id, gacha_do.result_item_mst_id, gacha_do.result_item_exp, gacha_do.result_item_flag);
							// A new item sets the equipment box's new-alert flag and refreshes the
							// bottom menu.
							if(gacha_do.is_new_item)
							{
								//　触ってない武具があれば、Newを出す
								FlagManager.SetOtherFlag(OtherFlagList.NewAlert_EquipBox, true);
								main.Instance.UpdateBottomMenu();
							}

							if(isTicket)
							{
								// Gathers the held rows of this ticket item and removes one row
								// per ticket used, in list order.
								List<ItemManager.ItemRow> gacha_ticket_list = new List<ItemManager.ItemRow>();
								foreach(ItemManager.ItemRow itemRow in ItemManager.getItemList())
								{
									if(itemRow.item_id != data.use_item_id) continue;
									gacha_ticket_list.Add(itemRow);
								}

								for(int i = 0; i < useTicketCnt; i++)
								{
									ItemManager.removeItem(gacha_ticket_list[i]);
								}
							}

							// Saves once all local changes are applied and before the follow-up
							// user-data commands are sent.
							SaveDataManager.saveStatus();

                            if (TutorialManager.GetSequence == TutorialManager.SEQUENCE.DO_GACHA) {
                                TutorialManager.Instance.CompleteGachaTutorial();
                            }

							//　中断可
							SequenceManager.Instance.CanResumeReboot = true;

							//　ユーザー情報の更新 通信
							NwCmdUserDataUpdateV2P1 _cmd3 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P1>();

							// 成功コールバック設定
							_cmd3.SetCallBack( delegate()
							{
								// 強化画面に入った瞬間の更新を捨てる 通信
								NwCmdUserDataUpdateV2P2 _cmd4 = NwManager.Instance.GetCmd<NwCmdUserDataUpdateV2P2>();

								// 成功コールバック設定
								_cmd4.SetCallBack( delegate()
								{
									// The animation sequence starts only after both follow-up
									// updates succeed.
									ChangeSequence("GachaAnim");
								});

								_cmd4.ExecCmd(true, true);
							});

							_cmd3.ExecCmd(true, true);
						}
					},
					delegate(NetworkError _err)
					{
						// A network error on the gacha request returns to the Title sequence.
						ChangeSequence("Title");
					});
					gacha_do.ExecCmd (data, pull, useGem, restMedal, restTicket, true);
				});

				_cmd2.ExecCmd(true, true);
			});

			// Like every command here, this one gets its callback before ExecCmd, so each step
			// starts only when the one before it succeeds.
			_cmd.ExecCmd(true, true);
		}, true);
	}

    /// <summary>
    /// Draws IDs in [10000, 50000) until one matches an arms, armor, shield or helm entry, then
    /// adds one of that item and saves.
    /// </summary>
    private static void AddRandomItem() {
        int id;

        do {
            id = UnityEngine.Random.Range(10000, 50000);
        } while (ItemData.getArmsData(id) == null &&
                 ItemData.getArmorData(id) == null &&
                 ItemData.getShieldData(id) == null &&
                 ItemData.getHelmData(id) == null);

        ItemManager.addItem(id, 1);

        SaveDataManager.saveStatus();
    }
}
