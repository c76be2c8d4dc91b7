/*
 * Serializable course layout data: par, second-star options, walls given as origin, vertices and a
 * moving flag, and position-and-radius entries for the player, goal, planets, collectibles,
 * projectiles, triggers and teleports.
 */
using System;

[Serializable]
public class MinimapFile
{
  [Serializable]
  public class MinimapWall
  {
    public UnityEngine.Vector3 Origin;
    public UnityEngine.Vector3[] Vertices;
    public bool IsMoving;
  }

  [Serializable]
  public class MinimapObject
  {
    public UnityEngine.Vector3 Position;
    public float Radius;
  }

  public int PAR;
  public StarOptions SecondStar;
  public MinimapWall[] Walls;
  public MinimapObject Player;
  public MinimapObject Goal;
  public MinimapObject[] Planets;
  public MinimapObject[] Collectibles;
  public MinimapObject[] Projectiles;
  public MinimapObject[] Triggers;
  public MinimapWall[] ElectricWalls;
  public MinimapObject[] Teleports;
}
