/// <summary>
/// Sides an object can belong to: Player or AI.
/// </summary>
public enum Team
{
    Player,
    AI
}
