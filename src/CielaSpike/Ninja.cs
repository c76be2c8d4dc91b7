/*
 * Exposes two distinct shared objects usable as reference-identity markers.
 */
using UnityEngine;

namespace CielaSpike
{
public static class Ninja
{
	public static readonly object JumpToUnity = new object();
	public static readonly object JumpBack = new object();
}

}
