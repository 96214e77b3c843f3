using UnityEngine;
using System.Collections;

/// <summary>
/// The speech bubble of the room talk. It follows its speaker, stretches open sideways, scrolls
/// each text in from below and the old one out upward, and shrinks shut.
/// </summary>
public class TalkWindow : MonoBehaviour
{
	// frames the text takes to scroll: the first one after opening, one replacing another, the last
	// one before closing (0 shows or clears it at once)
	public static int   beginTextTime  = 15;
	public static int   scrollTextTime = 15;
	public static int   finishTextTime = 15;
	// seconds the window takes to open and to close (0 at once)
	public static float openTime       = SeqPopup.POPUP_DISP_DURATION;
	public static float closeTime      = SeqPopup.POPUP_DISP_DURATION;

	public UILabel label;
	public Vector3 offset;		// from the speaker's position to the window

	public bool IsActive { get; private set; }
	public bool IsMove   { get; private set; }

	private System.Func<Vector3> speakerPos;
	private string  speaker;
	private Vector3 labelPos;

	void Awake()
	{
		labelPos = label.transform.localPosition;
		transform.localScale = new Vector3( 0f, 1f, 1f );
	}

	void Update()
	{
		if( speakerPos != null ) transform.localPosition = speakerPos() + offset;
	}

	public void Disp( string character_id, System.Func<Vector3> pos, string text )
	{
		StartCoroutine( coDisp( character_id, pos, text ) );
	}

	public void Close( System.Action onClosed )
	{
		StartCoroutine( coClose( onClosed ) );
	}

	private IEnumerator coDisp( string character_id, System.Func<Vector3> pos, string text )
	{
		IsMove = true;
		// another speaker gets a window of its own
		if( IsActive && speaker != character_id ) yield return StartCoroutine( Shut() );
		speaker    = character_id;
		speakerPos = pos;
		if( !IsActive )
		{
			IsActive   = true;
			label.text = string.Empty;
			yield return StartCoroutine( Stretch( 0f, 1f, openTime ) );
			label.text = text;
			yield return StartCoroutine( Scroll( -label.height, 0f, beginTextTime ) );
		}
		else
		{
			yield return StartCoroutine( Scroll( 0f, label.height, scrollTextTime ) );
			label.text = text;
			yield return StartCoroutine( Scroll( -label.height, 0f, scrollTextTime ) );
		}
		IsMove = false;
	}

	private IEnumerator coClose( System.Action onClosed )
	{
		IsMove = true;
		yield return StartCoroutine( Shut() );
		IsMove = false;
		if( onClosed != null ) onClosed();
	}

	private IEnumerator Shut()
	{
		yield return StartCoroutine( Scroll( 0f, label.height, finishTextTime ) );
		label.text = string.Empty;
		yield return StartCoroutine( Stretch( 1f, 0f, closeTime ) );
		speakerPos = null;
		IsActive   = false;
	}

	private IEnumerator Scroll( float from, float to, int frames )
	{
		for( int i = 1; i < frames; i++ )
		{
			label.transform.localPosition = labelPos + Vector3.up * Mathf.Lerp( from, to, (float)i / frames );
			yield return null;
		}
		label.transform.localPosition = labelPos + Vector3.up * to;
	}

	private IEnumerator Stretch( float from, float to, float time )
	{
		for( float t = 0f; t < time; t += Time.deltaTime )
		{
			transform.localScale = new Vector3( Mathf.Lerp( from, to, t / time ), 1f, 1f );
			yield return null;
		}
		transform.localScale = new Vector3( to, 1f, 1f );
	}
}
