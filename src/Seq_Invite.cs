using UnityEngine;

/// <summary>
/// Shows the friend-invite screen as a one-row scroll list. The row displays user_id3 and the
/// invite count from the login command.
/// </summary>
public class Seq_Invite : SeqBase
{

	public Transform buttonBase;


	protected override void Awake()
	{
		base.Awake();

		Vector2 scroll_area_size = new Vector2(620, AspectLayout.getRoomLayoutHeight(false, true, true)-120);
		ScrollListLight scroll = ScrollListGenerator.Generate(
			buttonBase.gameObject,
			scroll_area_size,
			new Vector2(-10, -10),
			AspectLayout.CompareAspectFromArea((int)scroll_area_size.y),
			ResizeAnchor.Top
		);

		// Exactly one row; it is filled only if the prefab has an InviteItem component.
		scroll.Init(1, "InviteItem", delegate (int index, GameObject obj)
			{
				InviteItem item = obj.GetComponent<InviteItem>();
				if (null != item)
				{
					item.SetContents(SystemSaveDataManager.SystemData.user_id3, NwManager.Instance.GetCmd<NwCmdLogin>().invite_count);
				}

			});
		scroll.SetDepth(1, 2);

		main.Instance.ShowTopStatus(false, "友達招待");
		main.Instance.ShowBackGround(true , null , "H014");
		main.Instance.ShowBottomMenu(true, true);

	}


}
