using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows help topics and then the entries of a topic, five buttons to a page, from rows loaded by
/// loadCSV. Each switch slides the panel out, rebuilds buttonText, loads page 1 and slides the
/// panel back in. status is Wait during slides, and button and back presses are ignored then.
/// </summary>
public class Seq_Help : SeqBase
{
	private List<ButtonItem> buttonList;
	private List<string> buttonText;
	private List<HelpData> helpList;

	private Status status;
	private int nowPage;
	/// <summary>
	/// Pages of five: 12 entries give (11/5)+1 = 3 pages, and 0 entries give 1 page.
	/// </summary>
	private int maxPage { get { return ((buttonText.Count - 1) / 5) + 1; } }
	/// <summary>
	/// Static and shared; loadCSV must fill it before Start shows the topics.
	/// </summary>
	private static List<HelpData> rowList;

	private const int moveFrame = 15;
	private static readonly Vector3 leftPos = new Vector3(-1280f, 0f, 0f);
	private static readonly Vector3 rightPos = new Vector3(1280f, 0f, 0f);

	public Transform tf;
	public UIButton leftArrow;
	public UIButton rightArrow;
	public UILabel pageLabel;
	public UIGrid buttonGrid;

	protected override void Start()
	{
		base.Start();

		buttonList = new List<ButtonItem>();
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Room/HelpButtonItem");
		Transform parent = buttonGrid.transform;

		for (int i = 0; i < 5; i++)
		{
			ButtonItem button = (Instantiate(prefab) as GameObject).GetComponent<ButtonItem>();

			// The placeholder label is replaced in PageLoad, and the click handler passes the
			// current label text as the key.
			button.Set("dammy", () => { ButtonEvent(button.label.text); });
			buttonList.Add(button);
			TransformUtility.SetParent(button.transform, parent);
		}
		buttonGrid.Reposition();

		main.Instance.ShowTopStatus(false, "ヘルプ");
		main.Instance.ShowBackGround(true, "何を知りたいのじゃ？", "H014");

		EventDelegate.Set(leftArrow.onClick, () =>
			{
				PageLoad(nowPage - 1);
			}
		);

		EventDelegate.Set(rightArrow.onClick, () =>
			{
				PageLoad(nowPage + 1);
			}
		);

		// Starts off to the right so that the first slide-in comes from the right.
		tf.localPosition = rightPos;

		DispTopic(true);
	}

	private void DispTopic(bool init = false)
	{
		status = Status.Wait;
		StartCoroutine(IEnums.WaitCoroutine(IEnums.MovePosition(tf, rightPos, moveFrame), () =>
			{
				buttonText = new List<string>();

				// Topics are kept in first-seen order with duplicates dropped.
				rowList.ForEach(obj =>
					{
						if (!buttonText.Contains(obj.topic))
						{
							buttonText.Add(obj.topic);
						}
					}
				);

				leftArrow.gameObject.SetActive((maxPage >= 2));
				rightArrow.gameObject.SetActive((maxPage >= 2));

				PageLoad(1);

				main.Instance.ShowBackGround(true, "何を知りたいのじゃ？", "H014");

				// When not first shown, the panel re-enters from the left, opposite to DispHelps.
				if (!init) tf.localPosition = leftPos;
				StartCoroutine(IEnums.WaitCoroutine(IEnums.MovePosition(tf, Vector3.zero, moveFrame), () =>
					{
						status = Status.TopicList;
					})
				);
			}
		));
	}

	private void DispHelps(string topic)
	{
		status = Status.Wait;
		StartCoroutine(IEnums.WaitCoroutine(IEnums.MovePosition(tf, leftPos, moveFrame), () =>
			{
				helpList = new List<HelpData>();

				foreach (var obj in rowList)
				{
					// Entries are collected in row order; with duplicate titles, ButtonEvent's
					// Find picks the first.
					if (obj.topic == topic)
					{
						helpList.Add(obj);
					}
				}

				buttonText = helpList.ConvertAll(obj => obj.title);
				leftArrow.gameObject.SetActive((maxPage >= 2));
				rightArrow.gameObject.SetActive((maxPage >= 2));

				PageLoad(1);

				main.Instance.ShowBackGround(true, topic + "じゃな", "H014");

				tf.localPosition = rightPos;
				StartCoroutine(IEnums.WaitCoroutine(IEnums.MovePosition(tf, Vector3.zero, moveFrame), () =>
					{
						status = Status.HelpList;
					}
				));
			}
		));
	}

	private void PageLoad(int page)
	{
		// Pages wrap around, so page 0 goes to the last page and a page past the last goes to 1.
		if (page <= 0) page = maxPage;
		if (page > maxPage) page = 1;

		nowPage = page;
		pageLabel.text = string.Format("{0}/{1}", nowPage, maxPage);

		for (int i = 0; i < 5; i++)
		{
			// Button i shows entry i + (page-1)*5; on page 2, button 0 shows entry 5.
			int first = i + ((nowPage - 1) * 5);

			if (first < buttonText.Count)
			{
				buttonList[i].gameObject.SetActive(true);
				buttonList[i].label.text = buttonText[first];
			}
			else
			{
				buttonList[i].gameObject.SetActive(false);
			}
		}

		buttonGrid.Reposition();
	}

	private void ButtonEvent(string buttonText)
	{
		switch (status)
		{

			case Status.TopicList:
				DispHelps(buttonText);
				break;

			case Status.HelpList:
				HelpData data = helpList.Find(obj => obj.title == buttonText);
				Pop_SystemMessage popup = Pop_SystemMessage.PopupForegroundMessage(Pop_SystemMessage.WindowType.Large_Help);
				popup.EnableCloseButton();
				popup.Message(data.title, data.caption, null);
				break;

		}
	}

	public override void BackButton()
	{
		// From an entry list Back returns to topics; at the topic list it uses the base behavior.
		switch (status)
		{

			case Status.TopicList:
				base.BackButton();
				break;

			case Status.HelpList:
				DispTopic();
				break;

		}
	}

	public static void loadCSV(string csv)
	{
		rowList = CSVUtil.ToObject<HelpData>(csv);
	}

	private class HelpData
	{
		public string topic;
		public string title;
		public string caption;
	}

	private enum Status
	{
		Wait,
		TopicList,
		HelpList
	}
}
