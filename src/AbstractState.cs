/// <summary>
/// A state of a GTAThirdPersonCharacter (TPCState): while set, it is updated in place of the character's own movement.
/// </summary>
public abstract class AbstractState
{
    public virtual void OnStartState()
    {
    }

    public virtual void OnEndState()
    {
    }

    public virtual void Update(float deltaTime)
    {
    }

    public virtual void FixedUpdate(float fixedDeltaTime)
    {
    }

    public virtual void LateUpdate()
    {
    }
}
