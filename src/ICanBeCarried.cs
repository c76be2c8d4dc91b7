/// <summary>
/// Something that can be let go; Spacecraft calls Drop before hiding an astronaut.
/// </summary>
public interface ICanBeCarried
{
    void Drop();
}
