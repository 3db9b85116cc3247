public enum eWildAnimalState
{
    Wander,
    Chase,
    Flee
}
