/*
 * Shows NPC dialogue in one window loaded from Resources and types each step's localized message
 * one character at a time. While enabled, it listens to the TalkingWithNPC found in Awake, sends
 * its button press to NextStep, and closes itself when talking ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Text;

public class TalkingUI : MonoBehaviour
{
	[SerializeField] float _talkingSpeed = 30;

	[SerializeField] Text _talkingText;

	TalkingWithNPC _talkingWithNPC;
	static TalkingUI _instance;

	void Awake()
	{
		_talkingWithNPC = FindObjectOfType< TalkingWithNPC >();
	}

	void OnEnable()
    {
		_talkingWithNPC.OnStartTalking.AddListener( OnStartTalking );
		_talkingWithNPC.OnEndTalking.AddListener( OnEndTalking );
		_talkingWithNPC.OnNextStep.AddListener( OnNextStep );
	}

	void OnDisable()
	{
		_talkingWithNPC.OnStartTalking.RemoveListener( OnStartTalking );
		_talkingWithNPC.OnEndTalking.RemoveListener( OnEndTalking );
		_talkingWithNPC.OnNextStep.RemoveListener( OnNextStep );
	}

	void OnStartTalking()
	{
		
	}

	void OnEndTalking()
	{
		Close();
	}

	void OnNextStep( TalkingWithNPC.TalkingStep step )
	{
		// Stopping first cancels any message still being typed, so the new step replaces it
		// instead of mixing characters with it.
		StopAllCoroutines();
		StartCoroutine( PrintMessage( step.message ) );
	}

	public static void Show()
	{
		// The static reference keeps at most one window open. Close clears the reference so a
		// later Show can create a new window.
		if ( _instance != null )
		{
			return;	
		}

		_instance = Instantiate( Resources.Load< TalkingUI >( "TalkingUI" ) );

		UIManager.SetToFront( _instance.GetComponent<Canvas> () );
	}

	public void NextStepButton()
	{
		_talkingWithNPC.NextStep();
	}


	IEnumerator PrintMessage( string message )
	{
		// The text is cleared before localization, so the old message disappears even if the new
		// one is empty.
		_talkingText.text = string.Empty;
		message = XLocalization.Get ( message );

		StringBuilder stringBuilder = new StringBuilder();
		for(int i = 0; i < message.Length; i++)
		{
			stringBuilder.Append( message[ i ] );

			_talkingText.text = stringBuilder.ToString();

			// The delay per character is 1 divided by _talkingSpeed; a speed of 30 gives about
			// 0.033 seconds.
			yield return new WaitForSeconds( 1.0f / _talkingSpeed );
		}
		yield return null;
	}

	public void Close()
	{
		_instance = null;
		UIManager.Remove(GetComponent<Canvas>());
		Destroy(gameObject);
	}
}
