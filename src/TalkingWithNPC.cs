/*
 * Shows the talking UI at Start, then each NextStep call raises OnNextStep with the next message,
 * or OnEndTalking once past the last, again on every later call.
 */
using UnityEngine;
using UnityEngine.Events;

public class TalkingWithNPC : MonoBehaviour
{
    [System.Serializable]
    public class TalkingStep
    {
        public string message;
    }

    [SerializeField] private TalkingStep[] _steps;

    public UnityEvent OnStartTalking = new UnityEvent();
    public UnityEvent OnEndTalking = new UnityEvent();
    public UnityEvent<TalkingStep> OnNextStep = new UnityEvent<TalkingStep>();

    private int _currentStep;

    void Start()
    {
        TalkingUI.Show();
        // From -1, the first NextStep shows message 0.
        _currentStep = -1;
        OnStartTalking.Invoke();
        NextStep();
    }

    public void NextStep()
    {
        _currentStep++;
        if (_currentStep < _steps.Length)
            OnNextStep.Invoke(_steps[_currentStep]);
        else
            OnEndTalking.Invoke();
    }
}
