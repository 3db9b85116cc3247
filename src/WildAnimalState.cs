/// <summary>
/// Base for the animal's behaviour states, each bound to one WildAnimal. WildAnimal calls SetUp
/// once after creating it, Exit and Enter on each switch, and Tick every frame on the owner.
/// </summary>
public abstract class WildAnimalState
{
    protected WildAnimal m_owner;

    public WildAnimalState(WildAnimal owner)
    {
        m_owner = owner;
    }

    public abstract void SetUp();
    public abstract void Enter();
    public abstract void Exit();
    public abstract void Tick(float deltaTime);
}
