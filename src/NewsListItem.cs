/*
 * Fills one news row with its text and time, replaces the button's click handlers with
 * buttonEvent, and toggles the new marker only when one is assigned.
 */
using UnityEngine;
public class NewsListItem : MonoBehaviour 
{
	public UIButton button;
	public UILabel textLabel;
	public UILabel timeLabel;
	public UISprite newSprite;
	
	
	public void Set(string text, string time , bool isNew, System.Action buttonEvent)
	{
		textLabel.text = text;
		timeLabel.text = time;
		EventDelegate.Set(button.onClick , ()=>{
				buttonEvent.Invoke();
			});
		if (newSprite)
		{
			newSprite.cachedGameObject.SetActive(isNew);
		}
	}
}
