/*
 * Plays a looping scripted dialogue while loading. StartEvent stores a CSV resource name and
 * starts two coroutines: EventSequence and a watcher. EventSequence fills the static msg_list from
 * the resource, finds the two message windows and character roots under this object, and creates
 * the models once. It then replays the rows forever. The watcher polls is_force_exit every frame
 * and, once it is set, stops the sequence and hides the windows and roots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingEventManager : MonoBehaviour
{
	/// <summary>
	/// One CSV row. A non-empty command makes it a command row; otherwise chara picks the speaker
	/// of message.
	/// </summary>
	public class MsgRow
	{
		public string command;
		public string chara;
		public string message;
	}

	GameObject go_yuusya_root;
	ModelManager yuusya;

	GameObject go_father_root;
	ModelManager father;

	LoadingMessageManager yuusya_message;
	LoadingMessageManager father_message;

	public bool is_force_exit = false;

	/// <summary>
	/// Static, so it is shared by every instance and rebuilt each time a sequence starts.
	/// </summary>
	public static List<MsgRow> msg_list;

	string csv_name = string.Empty;

	public void StartEvent(string _csv_name)
	{
		// Cleared so that a flag left over from an earlier force exit does not end the new run at
		// once.
		is_force_exit = false;
		csv_name = _csv_name;
		// Started by name so that the watcher's StopCoroutine("EventSequence") can find and stop
		// it.
		StartCoroutine("EventSequence");
		StartCoroutine(WatchForceExit());
	}

	IEnumerator WatchForceExit()
	{
		while (true)
		{
			if (is_force_exit)
			{
				// Only stops the sequence; references stay set, so a later StartEvent reloads them
				// and reuses the models.
				StopCoroutine("EventSequence");

				if (null != yuusya_message)
					yuusya_message.gameObject.SetActive(false);

				if (null != father_message)
					father_message.gameObject.SetActive(false);

				if (null != go_yuusya_root)
					go_yuusya_root.SetActive(false);

				if (null != go_father_root)
					go_father_root.SetActive(false);

				yield break;
			}

			yield return null;
		}
	}

	IEnumerator EventSequence()
	{
		// An empty name ends the sequence here, but the watcher keeps polling.
		if (string.IsNullOrEmpty(csv_name))
			yield break;

		// メッセージ
		TextAsset message = Resources.Load("FixedMasterDB/"+csv_name) as TextAsset;

		msg_list = new List<MsgRow>();

		List<MsgRow> list = (List<MsgRow>)CSVUtil.ToObject<MsgRow>(message.text);
		foreach (MsgRow row in list)
		{
			msg_list.Add(row);
		}

		yuusya_message = Util.Find(gameObject, "Message/Yuusya").GetComponent<LoadingMessageManager>();
		yuusya_message.gameObject.SetActive(false);

		father_message = Util.Find(gameObject, "Message/Father").GetComponent<LoadingMessageManager>();
		father_message.gameObject.SetActive(false);

		// キャラ
		go_yuusya_root = Util.Find(gameObject, "Character/Yuusya");
		go_yuusya_root.SetActive(true);
		// Models are created only on the first run and then reused.
		if (null == yuusya)
			yuusya = ModelManager.Generate ("ModelNS002", go_yuusya_root.transform);
		if (null != yuusya)
		{
			yuusya.rot = Quaternion.AngleAxis (-90, Vector3.up);
			yuusya.scale = new Vector3 (90, 90, 90);
			yuusya.StartAnim (ModelAnim.EventSitDown);
		}

		go_father_root = Util.Find(gameObject, "Character/Father");
		if (null == father)
			father = ModelManager.Generate ("ModelNS004", go_father_root.transform);
		if (null != father)
		{
			father.rot = Quaternion.AngleAxis (-90, Vector3.up);
			father.scale = new Vector3 (90, 90, 90);
			father.StartAnim(ModelAnim.Wait);
		}

		// The father root stays hidden until a command row shows it.
		go_father_root.SetActive (false);
		
		// This loop never ends on its own; only the force-exit watcher stops it.
		while (true)
		{
			int msg_index=0;
			// 最初は待つ
			yield return new WaitForSeconds(2);

			// 会話
			foreach(MsgRow row in msg_list)
			{
				if (string.IsNullOrEmpty(row.command))
				{
					// メッセージ
					string chara=row.chara;
					// IndexOf matches the text anywhere in chara. Rows matching neither speaker
					// are skipped with no wait.
					if (0 <= chara.IndexOf("アレックス"))
					{
						yuusya_message.SetMessage(row.message);
						yuusya_message.gameObject.SetActive(true);
						yield return new WaitForSeconds(5);
						yuusya_message.gameObject.SetActive(false);
						yield return new WaitForSeconds(2);
					}
					else if (0 <= chara.IndexOf("父"))
					{
						father_message.SetMessage(row.message);
						father_message.gameObject.SetActive(true);
						yield return new WaitForSeconds(5);
						father_message.gameObject.SetActive(false);
						yield return new WaitForSeconds(2);
					}
				}
				else
				{
					// コマンド
					string command=row.command;
					if (0 <= command.IndexOf("父表示"))
					{
						go_father_root.SetActive(true);
						yield return new WaitForSeconds(0.6f);
					}
					else if (0 <= command.IndexOf("父消去"))
					{
						go_father_root.SetActive(false);
						yield return new WaitForSeconds(0.6f);
					}
				}

				msg_index++;
			}
		}
	}
}
