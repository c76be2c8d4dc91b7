/// <summary>
/// Adds nothing to PhysicsObject and uses only the inherited collision handling.
/// </summary>
public class StaticObject : PhysicsObject
{
}
