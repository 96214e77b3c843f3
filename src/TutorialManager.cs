using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 新規ゲームのチュートリアル進行.
/// アカウントの無いうち(IsTutorial, 通信しない)はクエストを進め, クエスト A0003 クリアで終わる(AllFinishTutorial).
/// その後 FinishTutorial シーケンスでサーバー登録をして完了(CompleteTutorial).
/// 登録後, 通信できるようになってから ガチャ → 装備 → 強化 の案内が続く(GetSequence).
/// 進行状況は status として SaveDataManager が "tutorial" に保存し, サーバーにも送る.
/// </summary>
public class TutorialManager
{
	/// <summary>
	/// 今のチュートリアルの段階(status.sequence, status.is_finish の添字)
	/// </summary>
	public enum SEQUENCE
	{
		NONE = -1,
		DO_GACHA = 0,
		DO_EQUIP = 1,
		DO_ENHANCE = 2,
		DO_QUEST = 3,
	}

	/// <summary>
	/// 全体の進み具合(status.progress)
	/// </summary>
	public enum PROGRESS
	{
		START = 0,
		FINISH = 2,		// チュートリアルを終えた. 次の起動は FinishTutorial へ
		COMPLETE = 3,	// サーバー登録まで済んだ
		LOAD_AB = 4,	// 引き継ぎで完了済みのデータを受け取った. 残りのデータを読みに FinishTutorial へ
	}

	/// <summary>
	/// チュートリアルメッセージを出す画面
	/// </summary>
	public enum SCENE
	{
		MY_ROOM,
		GACHA,
		EQUIP,
	}

	public class Status
	{
		public bool is_tutorial;
		public int progress;
		public int sequence = (int)SEQUENCE.NONE;
		public List<int> is_finish = new List<int>();	// 段階ごと 0:終わってない 1:終わった
	}

	/// <summary>
	/// メッセージ表(FixedMasterDB/tutorial_message.csv): scene, no, message. 同じ番号の行は順に出す
	/// </summary>
	public class MessageRow
	{
		public string scene;
		public int no;
		public string message;
	}

	static TutorialManager instance = new TutorialManager();
	public static TutorialManager Instance { get { return instance; } }

	public static Status status = new Status();

	public static bool IsTutorial {
		get { return status.is_tutorial; }
		set { status.is_tutorial = value; }
	}

	public static PROGRESS GetProgress { get { return (PROGRESS)status.progress; } }

	public static SEQUENCE GetSequence { get { return (SEQUENCE)status.sequence; } }

	List<MessageRow> messages;

	/// <summary>
	/// 新規データ
	/// </summary>
	public void SetInitialData()
	{
		status = new Status();
		status.is_tutorial = true;
		status.progress = (int)PROGRESS.START;
		status.sequence = (int)SEQUENCE.DO_QUEST;
		status.is_finish.AddRange(new int[] { 0, 0, 0, 0 });
	}

	public void CompleteGachaTutorial() { Complete(SEQUENCE.DO_GACHA); }
	public void CompleteEquipTutorial() { Complete(SEQUENCE.DO_EQUIP); }
	public void CompleteEnhanceTutorial() { Complete(SEQUENCE.DO_ENHANCE); }

	/// <summary>
	/// 段階を終えて次の段階へ
	/// </summary>
	void Complete(SEQUENCE seq)
	{
		status.is_finish[(int)seq] = 1;
		status.sequence = (seq == SEQUENCE.DO_ENHANCE) ? (int)SEQUENCE.NONE : (int)seq + 1;
		SaveDataManager.saveStatus();
	}

	/// <summary>
	/// 強化の途中でやめていたら最初からやり直す
	/// </summary>
	public void RecoverEnhanceTutorial()
	{
		if (GetSequence == SEQUENCE.DO_ENHANCE) {
			Seq_EquipEnhance.enhance_tutorial_phase = 0;
		}
	}

	/// <summary>
	/// チュートリアルのクエストを終えた. サーバー登録のため FinishTutorial へ. 次はガチャの案内
	/// </summary>
	public void AllFinishTutorial()
	{
		status.is_finish[(int)SEQUENCE.DO_QUEST] = 1;
		status.sequence = (int)SEQUENCE.DO_GACHA;
		status.progress = (int)PROGRESS.FINISH;
		SaveDataManager.saveStatus();
		SequenceManager.Instance.DestroyAllPopup();
		SequenceManager.Instance.ChangeSequence("FinishTutorial");
	}

	/// <summary>
	/// デバッグ用. その場でチュートリアルを完了にする
	/// </summary>
	public void AllFinishTutorialDebug()
	{
		FinishAll();
		CompleteTutorial();
	}

	void FinishAll()
	{
		for (int i = 0; i < status.is_finish.Count; i++) {
			status.is_finish[i] = 1;
		}
		status.sequence = (int)SEQUENCE.NONE;
	}

	/// <summary>
	/// サーバー登録が済んだ
	/// </summary>
	public void CompleteTutorial()
	{
		status.is_tutorial = false;
		status.progress = (int)PROGRESS.COMPLETE;
		SaveDataManager.saveStatus();
	}

	/// <summary>
	/// 引き継いだデータの読み込みが済んだ
	/// </summary>
	public void CompleteTutorial2()
	{
		CompleteTutorial();
	}

	/// <summary>
	/// scene の no 番のメッセージを出し, 閉じたら on_finish を呼ぶ.
	/// no が負なら今の段階の番号(案内が済んでいれば NONE で, 無い). 無いメッセージはすぐ on_finish.
	/// </summary>
	public void StartTutorialMessage(SCENE scene, int no, Action<SCENE> on_finish)
	{
		if (no < 0) {
			no = status.sequence;
		}
		if (messages == null) {
			TextAsset csv = Resources.Load("FixedMasterDB/tutorial_message") as TextAsset;
			messages = (csv != null) ? CSVUtil.ToObject<MessageRow>(csv.text) : new List<MessageRow>();
		}
		List<string> pages = new List<string>();
		foreach (MessageRow row in messages) {
			if (row.scene == scene.ToString() && row.no == no) {
				pages.Add(row.message.Replace("\\n", "\n"));
			}
		}
		ShowMessage(pages, 0, () => on_finish(scene));
	}

	void ShowMessage(List<string> pages, int index, Action on_finish)
	{
		if (index >= pages.Count) {
			on_finish();
			return;
		}
		if (SequenceManager.Instance.CurPopup) {
			SequenceManager.Instance.OpenPopupFromPopup("MessageWindow", Vector3.zero, SequenceManager.Instance.CurPopup);
		} else {
			SequenceManager.Instance.OpenPopupFromSeqBase("MessageWindow", Vector3.zero);
		}
		Pop_MessageWindow window = SequenceManager.Instance.CurPopup as Pop_MessageWindow;
		window.SetMessage(pages[index]);
		window.SetButton(Pop_MessageWindow.ButtonType.OK, () => {
			window.Close();
			ShowMessage(pages, index + 1, on_finish);
		}, null, false);
	}
}
