/// <summary>
/// The goal of a course's second star; course files store it as a number, so the order stays.
/// </summary>
public enum StarOptions
{
    Candy,
    Race,
    Astronauts,
    Luggage,
    Satellites
}
