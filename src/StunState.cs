using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// The character stands stunned, with the stun effect over its head, for its life time; then the state ends itself.
/// </summary>
public class StunState : AbstractState
{
    private readonly GTAThirdPersonCharacter _character;
    private float _lifeTime;
    private ParticleSystem _stunFX;

    public StunState(GTAThirdPersonCharacter character, float lifeTime)
    {
        _character = character;
        _lifeTime = lifeTime;
    }

    public override void OnStartState()
    {
        _character.M_Animator.SetFloat("Forward", 0);
        _stunFX = FightingFX.Instance.CreateStunFX(_character.transform.position + Vector3.up * 2, _lifeTime);
    }

    public override void OnEndState()
    {
        if (_stunFX)
            Object.Destroy(_stunFX.gameObject);
    }

    public override void Update(float deltaTime)
    {
        _lifeTime -= deltaTime;
        if (_lifeTime <= 0)
            _character.OnEndCurrentState();
    }
}
